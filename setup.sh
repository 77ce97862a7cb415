#!/usr/bin/env bash
# Installs what the content build needs from Debian. Run as root.
set -euo pipefail
apt-get update -qq
DEBIAN_FRONTEND=noninteractive apt-get install -y -qq ffmpeg fontconfig fonts-dejavu-core >/dev/null
# MGCB runs mgcb-ffprobe and mgcb-ffmpeg from PATH to import WAVs.
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
