/*
 * Entry point. On Windows it sets SDL hint variables for XInput, HID PlayStation controllers and
 * background joystick events, then runs Game1, writing any escaping exception to standard error
 * and rethrowing it.
 */
using System;

namespace TerrainRaider;

internal class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        if (OperatingSystem.IsWindows())
        {
            Environment.SetEnvironmentVariable("SDL_XINPUT_ENABLED", "1");
            Environment.SetEnvironmentVariable("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
            Environment.SetEnvironmentVariable("SDL_JOYSTICK_HIDAPI_PS4", "1");
            Environment.SetEnvironmentVariable("SDL_JOYSTICK_HIDAPI_PS5", "1");
        }
        try
        {
            using var game = new Game1();
            game.Run();
        }
        catch (Exception ex)
        {
            // Surface runtime failures so crashes are visible outside the debugger.
            Console.Error.WriteLine(ex);
            throw;
        }
    }
}
