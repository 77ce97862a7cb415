/*
 * Builds the scrolling playfield one tile column at a time just ahead of the camera, using a
 * separate generator for each zone, and spawns enemies, pickups and messages alongside the
 * terrain. Cursor fields hold where the last floor, cave ceiling and city tiles were placed. Each
 * generator advances its cursor by about one tile per Update while the cursor is less than four
 * tiles past the right edge of the view. OnRoomStart or ResetCursors must place the cursors before
 * SetZone, because several zones copy the rocky floor cursor into their own. Once ZoneFinish is
 * set, each generator steers its terrain off screen and returns true. When every active generator
 * has returned true, ZoneTransitionReady latches and Update does nothing until OnRoomStart or
 * SetZone clears it.
 */
using System;
using Microsoft.Xna.Framework;
using TerrainRaider.Enemies;
using TerrainRaider.Resources;
using TerrainRaider.UI;

namespace TerrainRaider.Terrain;

public sealed class TerrainGenerator
{
	/// <summary>
	/// Position of the last rocky floor tile placed; each step moves it to the next tile's position
	/// and spawns there.
	/// </summary>
	private float _terrainFloorX;
	private float _terrainFloorY;
	private float _terrainCeilingX;
	private float _terrainCeilingY;
	/// <summary>
	/// City cursors share one X; interior ceiling tiles are placed at _terrainCityFloorX.
	/// </summary>
	private float _terrainCityFloorX;
	private float _terrainCityFloorY;
	private float _terrainCityCeilingY;
	/// <summary>
	/// Shape of the last tile placed: E flat, Ne/Se slope, N/S vertical wall. The Advance methods
	/// use it to decide where the next tile starts.
	/// </summary>
	private TerrainDir _lastTerrainFloor = TerrainDir.E;
	private TerrainDir _lastTerrainCeiling = TerrainDir.E;
	/// <summary>
	/// Hill cycle: values above 2 count down, 2 holds a climb, 1 holds a descent, and 0 rerolls the
	/// countdown. The floor switches 2 to 1 near the top limit and 1 to 0 near the bottom.
	/// </summary>
	private int _mountainFloor;
	private int _mountainCeiling;
	/// <summary>
	/// Top Y of the previous city column; the gap between it and the new top is filled with
	/// BuildingMid tiles.
	/// </summary>
	private float _lastTerrainCityFloorY;
	private float _lastTerrainCityCeilingY;
	/// <summary>
	/// City column phase cycling 0..3; phases below 2 select one tile variant, and phases 2 and 3
	/// are where enemies may spawn.
	/// </summary>
	private int _lastRampart;
	/// <summary>
	/// Whether the previous ground slot spawned something; used to alternate ground targets and
	/// rockets.
	/// </summary>
	private bool _lastEnemyFloor = true;
	/// <summary>
	/// Countdowns in placed tiles, not frames.
	/// </summary>
	private int _gunshipCountdown;
	private int _meteorCountdown;
	private int _ufoCountdown;
	/// <summary>
	/// Columns left in the current interior building; it counts down past 0 to -5, then a new even
	/// width is drawn.
	/// </summary>
	private int _buildingWidth;
	private float _buildingHeight;
	/// <summary>
	/// Cleared-zone columns placed, clamped to 40; 39 triggers the messages and 40 sets
	/// ZonesCleared.
	/// </summary>
	private int _terrainCount;
	/// <summary>
	/// When set, the next Update backfills flat tiles from the cursor leftwards to CameraX.
	/// </summary>
	private bool _seedFloor;
	private bool _seedCeiling;

	public bool ZoneTransitionReady { get; private set; }

	public void ResetCursors(float x, float y)
	{
		_terrainFloorX = x;
		_terrainFloorY = y;
		_terrainCeilingX = x;
		_terrainCeilingY = y;
		_terrainCityFloorX = x;
		_terrainCityFloorY = y;
		_terrainCityCeilingY = y;
	}

	/// <summary>
	/// Keeps the X cursors in step by moving each by the same offset; Y cursors are left alone.
	/// </summary>
	public void ShiftX(float offset)
	{
		_terrainFloorX += offset;
		_terrainCeilingX += offset;
		_terrainCityFloorX += offset;
	}

	public void OnRoomStart(GameWorld world)
	{
		// Cursors start at the right edge of the view, 200 below the camera top, so the seeding in
		// the next Update covers the whole visible width.
		float x = world.CameraX + GameConstants.VIEW_WIDTH;
		float y = world.CameraY + 200f;
		ResetCursors(x, y);
		_seedFloor = true;
		_seedCeiling = true;
		ZoneTransitionReady = false;
	}

	/// <summary>
	/// Resets the per-zone generator state. It reads the current cursors, so they must already be
	/// positioned.
	/// </summary>
	public void SetZone(GameWorld world, Zone zone, bool reset)
	{
		world.Zone = zone;
		world.ZonesCleared = false;
		world.ZoneFinish = false;
		world.ZoneFinishTimer = 0f;
		ZoneTransitionReady = false;
		_mountainFloor = 0;
		_mountainCeiling = 0;
		_lastTerrainFloor = TerrainDir.E;
		_lastTerrainCeiling = TerrainDir.E;
		_lastEnemyFloor = true;
		_lastRampart = 0;
		_buildingWidth = 0;
		_buildingHeight = 0f;
		// Reseeded from the playthrough number on every zone change.
		world.SetRandomSeed(world.Playthrough);

		switch (zone)
		{
			case Zone.Mountains:
				world.TerrainColour = Color.Red;
				_meteorCountdown = 40;
				_gunshipCountdown = world.Random(20) + 20;
				world.ZoneCountdown = 45f;
				break;
			case Zone.Caves:
				world.TerrainColour = Color.Blue;
				_terrainCeilingX = _terrainFloorX;
				// The ceiling starts level with the floor cursor's X, 23 units above the camera
				// top; it is backfilled only when reset is true.
				_terrainCeilingY = world.CameraY - 23f;
				_ufoCountdown = world.Random(15) + 5;
				_gunshipCountdown = world.Random(20) + 20;
				world.ZoneCountdown = 45f;
				_seedCeiling = reset;
				break;
			case Zone.Meteors:
				world.TerrainColour = Color.Fuchsia;
				_meteorCountdown = 30;
				_gunshipCountdown = world.Random(20) + 20;
				world.ZoneCountdown = 45f;
				break;
			case Zone.CityWall:
				world.TerrainColour = Color.Teal;
				_terrainCityFloorX = _terrainFloorX;
				_terrainCityFloorY = world.CameraY + 200f;
				_lastTerrainCityFloorY = _terrainCityFloorY;
				_gunshipCountdown = world.Random(20) + 20;
				world.ZoneCountdown = 45f;
				break;
			case Zone.CityInterior:
				world.TerrainColour = Color.Orange;
				_terrainCityFloorX = _terrainFloorX;
				// The interior keeps the floor Y left by the city wall and starts the ceiling one
				// tile above the camera top.
				_terrainCityCeilingY = world.CameraY - GameConstants.TILE_SIZE;
				_lastTerrainCityFloorY = _terrainCityFloorY;
				_lastTerrainCityCeilingY = _terrainCityCeilingY;
				world.ZoneCountdown = 45f;
				break;
			case Zone.CityTarget:
				world.TerrainColour = Color.Aqua;
				_terrainCityFloorX = _terrainFloorX;
				_terrainCityFloorY = _terrainFloorY;
				_lastTerrainCityFloorY = _terrainCityFloorY;
				world.ZoneCountdown = 0f;
				// Scales the message X positions; for example 175 × 0.625 = 109.375.
				float guiScale = 0.625f;
				world.SpawnMessage(new GameMessage
				{
					StartDelay = 60f,
					EndDelay = 60f,
					TextFlash = true,
					Text1 = "SHOOT",
					Text1X = 175f * guiScale,
					Text1Y = 120f,
					Text1Speed = 0.3f,
					Sprite = ResourceKey.EndLevelBase,
					SpriteX = 260f * guiScale,
					SpriteY = 130f,
					SpriteDelay = 15f,
					Text2 = "TO CLEAR THE ZONE",
					Text2X = 280f * guiScale,
					Text2Y = 120f,
					Text2Speed = 0.3f,
				});
				break;
			case Zone.Cleared:
				world.TerrainColour = Color.Green;
				// The rocky floor cursor resumes from where the city generators stopped.
				_terrainFloorX = _terrainCityFloorX;
				_terrainFloorY = _terrainCityFloorY;
				_terrainCount = 0;
				world.ZoneCountdown = 10f;
				break;
		}

		// OR keeps a seed request that OnRoomStart has already made.
		_seedFloor |= reset;
		if (world.RestartingZone && world.Mode != GameMode.Demo)
			world.SpawnMessage(GameMessage.Flash("GET READY!", 90f));
	}

	public void Update(GameWorld world)
	{
		if (ZoneTransitionReady)
			return;

		SeedStartingTerrain(world);
		bool finish = world.ZoneFinish;
		// Non-short-circuit & runs both generators every frame, so neither lags the other; the
		// zone counts as done only when both return true.
		bool done = world.Zone switch
		{
			Zone.Mountains => GenerateRockyFloor(world, finish),
			Zone.Caves => GenerateRockyFloor(world, finish) & GenerateCaveCeiling(world, finish),
			Zone.Meteors => GenerateRockyFloor(world, finish),
			Zone.CityWall => GenerateCityWall(world, finish) & GenerateRockyFloor(world, finish),
			Zone.CityInterior => GenerateCityInterior(world, finish),
			Zone.CityTarget => GenerateCityInterior(world, finish),
			Zone.Cleared => GenerateCleared(world, finish),
			_ => false
		};

		// Generators return true only on finishing calls; once latched, later Updates return at
		// the top.
		if (finish && done)
			ZoneTransitionReady = true;
	}

	private void SeedStartingTerrain(GameWorld world)
	{
		if (_seedFloor)
		{
			// Walks left from the cursor to CameraX, placing one flat tile per tile width.
			for (float x = _terrainFloorX; x >= world.CameraX; x -= GameConstants.TILE_SIZE)
				SpawnTile(world, x, _terrainFloorY, TerrainKind.Floor);
			_seedFloor = false;
		}

		// Ceiling seeding applies only in the caves; the flag otherwise stays pending.
		if (_seedCeiling && world.Zone == Zone.Caves)
		{
			for (float x = _terrainCeilingX; x >= world.CameraX; x -= GameConstants.TILE_SIZE)
				SpawnTile(world, x, _terrainCeilingY, TerrainKind.Ceiling);
			_seedCeiling = false;
		}
	}

	private bool GenerateRockyFloor(GameWorld world, bool finish)
	{
		// Keeps a lead of four tiles: nothing is placed while the cursor is already four or more
		// tiles past the right edge of the view.
		if (world.CameraX + GameConstants.VIEW_WIDTH <= _terrainFloorX - GameConstants.TILE_SIZE * 4f)
			return false;

		// Highest the floor may climb, measured below the camera top; the caves stop lower to
		// leave room for the ceiling. 336 is the lower bound.
		float floorLimit = world.Zone switch
		{
			Zone.Mountains => 100f,
			Zone.Caves => 230f,
			_ => 300f
		};
		MoveDir move = MoveDir.Right;
		if (finish)
		{
			// When finishing, the floor steps down until it is more than 300 below the camera top,
			// then reports done.
			if (_terrainFloorY - world.CameraY > 300f)
				return true;
			move = MoveDir.Down;
		}
		else
		{
			// Meteors skip the hill cycle, so _mountainFloor stays at the 0 set by SetZone.
			if (world.Zone != Zone.Meteors)
			{
				if (_mountainFloor > 2) _mountainFloor--;
				else if (_mountainFloor == 0) _mountainFloor = world.Random(50) + 50;
			}

			if (_terrainFloorY - world.CameraY < floorLimit)
			{
				// Near the top, a climbing cycle turns into a descent.
				if (_mountainFloor == 2) _mountainFloor = 1;
				if (world.Random(2) == 0) move = MoveDir.Down;
			}
			else if (_terrainFloorY - world.CameraY > 336f)
			{
				if (_mountainFloor == 1) _mountainFloor = 0;
				if (world.Random(2) == 0) move = MoveDir.Up;
			}
			else
			{
				move = _mountainFloor switch
				{
					1 => MoveDir.Down,
					2 => MoveDir.Up,
					_ => (MoveDir)world.Random(2)
				};
			}
		}

		TerrainKind kind = TerrainKind.Floor;
		TerrainDir current = TerrainDir.E;
		switch (move)
		{
			case MoveDir.Up:
				// Outside the caves, and unless the last tile was a right wall, this sometimes
				// places a vertical left wall. The cursor X is not advanced, and Y rises one tile
				// only after N or Ne.
				if (world.Zone != Zone.Caves && _lastTerrainFloor != TerrainDir.S && world.Random(3) == 0)
				{
					if (_lastTerrainFloor == TerrainDir.N || _lastTerrainFloor == TerrainDir.Ne)
						_terrainFloorY -= GameConstants.TILE_SIZE;
					kind = TerrainKind.WallLeft;
					current = TerrainDir.N;
				}
				else
				{
					AdvanceFloorUp();
					kind = RandomFloorUp(world);
					current = TerrainDir.Ne;
				}
				break;

			case MoveDir.Right:
				AdvanceFloorFlat();
				break;

			case MoveDir.Down:
				// Right walls are never placed directly after a left wall. A Ne predecessor moves
				// right only; E or Se moves right and down; the remaining case, S, stacks straight
				// down.
				if (world.Zone != Zone.Caves && _lastTerrainFloor != TerrainDir.N && world.Random(3) == 0)
				{
					if (_lastTerrainFloor == TerrainDir.Ne)
					{
						_terrainFloorX += GameConstants.TILE_SIZE;
					}
					else
					{
						if (_lastTerrainFloor == TerrainDir.E || _lastTerrainFloor == TerrainDir.Se)
						{
							_terrainFloorX += GameConstants.TILE_SIZE;
							_terrainFloorY += GameConstants.TILE_SIZE;
						}
						else
						{
							_terrainFloorY += GameConstants.TILE_SIZE;
						}
					}
					kind = TerrainKind.WallRight;
					current = TerrainDir.S;
				}
				else
				{
					AdvanceFloorDown();
					kind = RandomFloorDown(world);
					current = TerrainDir.Se;
				}
				break;
		}

		SpawnTile(world, _terrainFloorX, _terrainFloorY, kind);
		// Runs before _lastTerrainFloor is updated, because it compares the new shape with the
		// previous one.
		SpawnRockyEnemies(world, current, finish);
		_lastTerrainFloor = current;
		return false;
	}

	private bool GenerateCaveCeiling(GameWorld world, bool finish)
	{
		if (world.CameraX + GameConstants.VIEW_WIDTH <= _terrainCeilingX - GameConstants.TILE_SIZE * 4f)
			return false;

		MoveDir move = MoveDir.Right;
		if (finish)
		{
			if (_terrainCeilingY - world.CameraY < 0f)
				return true;
			move = MoveDir.Up;
		}
		else
		{
			if (_mountainCeiling > 2) _mountainCeiling--;
			else if (_mountainCeiling == 0) _mountainCeiling = world.Random(20) + 20;

			// If the gap to the floor drops below 120, the ceiling is forced up and the cycle
			// restarts.
			if (_terrainFloorY - _terrainCeilingY < 120f)
			{
				move = MoveDir.Up;
				_mountainCeiling = 0;
			}
			else if (_terrainCeilingY - world.CameraY < 100f)
			{
				// The ceiling cycle mirrors the floor: 2 descends until the ceiling is more than
				// 300 down, then 1 climbs until it is under 100.
				if (_mountainCeiling == 1) _mountainCeiling = 0;
				if (world.Random(2) == 0) move = MoveDir.Down;
			}
			else if (_terrainCeilingY - world.CameraY > 300f)
			{
				if (_mountainCeiling == 2) _mountainCeiling = 1;
				if (world.Random(2) == 0) move = MoveDir.Up;
			}
			else
			{
				move = _mountainCeiling switch
				{
					1 => MoveDir.Up,
					2 => MoveDir.Down,
					_ => (MoveDir)world.Random(2)
				};
			}
		}

		TerrainKind kind = TerrainKind.Ceiling;
		TerrainDir current = TerrainDir.E;
		if (move == MoveDir.Up)
		{
			AdvanceCeilingUp();
			kind = RandomCeilingUp(world);
			current = TerrainDir.Ne;
		}
		else if (move == MoveDir.Right)
		{
			AdvanceCeilingFlat();
		}
		else
		{
			AdvanceCeilingDown();
			kind = RandomCeilingDown(world);
			current = TerrainDir.Se;
		}

		// Tiles inside the HUD band are not spawned, but the cursor still advances, so the shape
		// stays continuous.
		if (_terrainCeilingY - world.CameraY > GameConstants.HUD_BAND)
			SpawnTile(world, _terrainCeilingX, _terrainCeilingY, kind);

		if (--_ufoCountdown <= 0)
		{
			// UFOs appear midway between the floor and the ceiling, with the gap passed in; for
			// floor 300 and ceiling 100 that gives Y 200 and gap 200.
			float y = _terrainFloorY - (_terrainFloorY - _terrainCeilingY) / 2f;
			world.Spawn(new Ufo(new Vector2(_terrainCeilingX, y), _terrainFloorY - _terrainCeilingY));
			_ufoCountdown = world.Random(world.Playthrough == 1 ? 15 : 10) + 3;
		}

		_lastTerrainCeiling = current;
		return false;
	}

	private bool GenerateCityWall(GameWorld world, bool finish)
	{
		if (world.CameraX + GameConstants.VIEW_WIDTH <= _terrainCityFloorX - GameConstants.TILE_SIZE * 4f)
			return false;

		int move = 0;
		// Height changes only on phases 0 and 2, so each height lasts at least two columns; the
		// finish check is also made only on those phases.
		if (_lastRampart != 1 && _lastRampart != 3)
		{
			if (finish)
			{
				if (_terrainCityFloorY - world.CameraY > 300f)
					return true;
				move = 2;
			}
			else if (_terrainCityFloorY - world.CameraY < 116f)
			{
				move = world.Random(2) == 0 ? 2 : 0;
			}
			else if (_terrainCityFloorY - world.CameraY > 200f)
			{
				move = world.Random(2) == 0 ? 1 : 0;
			}
			else
			{
				move = world.Random(2);
			}
		}

		_terrainCityFloorY += move switch
		{
			1 => -GameConstants.TILE_SIZE,
			2 => GameConstants.TILE_SIZE,
			_ => 0f
		};
		_terrainCityFloorX += GameConstants.TILE_SIZE;

		// Phases 0 and 1 raise the top by 32, so every four columns two stand higher than the
		// other two.
		float topAdjust = _lastRampart < 2 ? -32f : 0f;
		float from = _lastTerrainCityFloorY;
		// Stacks mid tiles upward from the previous top when the new top is higher; three tiles
		// higher gives two mid tiles, at one and two tiles above the old top.
		while (from - GameConstants.TILE_SIZE > _terrainCityFloorY + topAdjust)
		{
			from -= GameConstants.TILE_SIZE;
			SpawnTile(world, _terrainCityFloorX, from, TerrainKind.BuildingMid);
		}
		SpawnTile(world, _terrainCityFloorX, _terrainCityFloorY + topAdjust, TerrainKind.BuildingFloor,
			_lastRampart < 2 ? 1 : 2);
		// Records the adjusted top, which is the Y the next column fills from.
		_lastTerrainCityFloorY = _terrainCityFloorY + topAdjust;

		if (_lastRampart == 2)
		{
			SpawnCityWallEnemy(world);
		}
		else if (_lastRampart == 3 && !_lastEnemyFloor)
		{
			if (world.Random(1) == 0)
				world.Spawn(new Rocket(new Vector2(_terrainCityFloorX + 8f, _terrainCityFloorY - GameConstants.TILE_SIZE)));
			_lastEnemyFloor = false;
		}

		_lastRampart = (_lastRampart + 1) % 4;
		return false;
	}

	private bool GenerateCityInterior(GameWorld world, bool finish)
	{
		if (world.CameraX + GameConstants.VIEW_WIDTH <= _terrainCityFloorX - GameConstants.TILE_SIZE * 4f)
			return false;

		// Holds the width at 1 while the phase is 1 or 3, so a new building starts only on phase 0
		// or 2.
		if (_buildingWidth == 1 && (_lastRampart == 1 || _lastRampart == 3))
			_buildingWidth++;

		if (_buildingWidth > -5)
			_buildingWidth--;

		if (_buildingWidth == 0)
		{
			if (finish)
				return true;

			float minHeight = world.Zone == Zone.CityInterior ? 200f : 104f;
			const float maxHeight = 296f;
			// The floor must rise if it is more than maxHeight below the camera top. It may rise
			// only if it is at least minHeight down.
			bool goUp = _terrainCityFloorY - world.CameraY > maxHeight || _terrainCityFloorY - world.CameraY >= minHeight && world.Random(1) == 0;
			_buildingHeight = GameConstants.TILE_SIZE * (world.Random(20) + 4);
			if (goUp)
			{
				// Clamps the climb so the new top ends at minHeight minus one tile below the
				// camera top. The ceiling moves now and the floor follows at width -5.
				if (_terrainCityFloorY - world.CameraY - _buildingHeight < minHeight - GameConstants.TILE_SIZE)
					_buildingHeight = _terrainCityFloorY - minHeight - world.CameraY + GameConstants.TILE_SIZE;
				_buildingHeight = -_buildingHeight;
				_terrainCityCeilingY = _terrainCityFloorY + _buildingHeight - GameConstants.TILE_SIZE * (world.Random(3) + 3);
			}
			else
			{
				// Clamps the drop so floor plus height is at most maxHeight plus one tile; the
				// floor then falls by the height plus one more tile.
				if (_terrainCityFloorY - world.CameraY + _buildingHeight > maxHeight + GameConstants.TILE_SIZE)
					_buildingHeight = maxHeight - _terrainCityFloorY + world.CameraY + GameConstants.TILE_SIZE;
				_terrainCityFloorY += _buildingHeight + GameConstants.TILE_SIZE;
			}
		}
		else if (_buildingWidth == -5)
		{
			// Five columns after a change: a climb now raises the floor, and a drop may lower the
			// ceiling by the same height.
			if (_buildingHeight < 0f)
				_terrainCityFloorY += _buildingHeight;
			else if (world.Random(2) > 0)
				_terrainCityCeilingY += _buildingHeight;

			_buildingWidth = (world.Random(4) + 4) * 2;
		}

		_terrainCityFloorX += GameConstants.TILE_SIZE;
		// The rocky floor cursor follows the city cursor, so later zones continue from here.
		_terrainFloorX = _terrainCityFloorX;
		_terrainFloorY = _terrainCityFloorY;

		FillGap(world, _lastTerrainCityFloorY, _terrainCityFloorY, true);
		int floorType = world.Zone == Zone.CityTarget
			? (_lastRampart < 2 ? 1 : 4)
			: (_lastRampart < 2 ? 3 : 4);
		SpawnTile(world, _terrainCityFloorX, _terrainCityFloorY, TerrainKind.BuildingFloor, floorType);
		_lastTerrainCityFloorY = _terrainCityFloorY;

		if (world.Zone == Zone.CityInterior)
		{
			// Fills downward from the previous ceiling when the ceiling has dropped.
			FillGap(world, _lastTerrainCityCeilingY, _terrainCityCeilingY, false);
			SpawnTile(world, _terrainCityFloorX, _terrainCityCeilingY, TerrainKind.BuildingCeiling,
				_lastRampart < 2 ? 3 : 4);
			_lastTerrainCityCeilingY = _terrainCityCeilingY;
		}

		// Enemies are only placed while the building has width left, not during the five
		// transition columns.
		if (_buildingWidth > 0)
			SpawnInteriorEnemy(world);

		_lastRampart = (_lastRampart + 1) % 4;
		return false;
	}

	private bool GenerateCleared(GameWorld world, bool finish)
	{
		if (world.CameraX + GameConstants.VIEW_WIDTH <= _terrainFloorX - GameConstants.TILE_SIZE * 4f)
			return false;

		TerrainKind kind;
		if (finish)
		{
			// When finishing, the floor climbs one tile per column until it is within 200 of the
			// camera top. Otherwise it descends to 336 and then runs flat.
			if (_terrainFloorY - world.CameraY <= 200f)
				return true;
			_terrainFloorY -= GameConstants.TILE_SIZE;
			kind = RandomFloorUp(world);
		}
		else if (_terrainFloorY - world.CameraY < 336f)
		{
			_terrainFloorY += GameConstants.TILE_SIZE;
			kind = RandomFloorDown(world);
		}
		else
		{
			kind = TerrainKind.Floor;
		}

		_terrainFloorX += GameConstants.TILE_SIZE;
		SpawnTile(world, _terrainFloorX, _terrainFloorY, kind);
		_terrainCount = MathHelper.Clamp(_terrainCount + 1, 0, 40);
		// Reached once per Cleared zone because the count clamps at 40; the three messages are
		// staggered 0, 60 and 120 frames apart.
		if (_terrainCount == 39)
		{
			if (world.SoundEnabled)
				world.Resources.Play(ResourceKey.SfxCourseCompleted);
			world.SpawnMessage(new GameMessage
			{
				Text1 = "CONGRATULATIONS!",
				Text1Y = 80f,
				CenterText1 = true,
				TextFlash = true,
				Text1Speed = 0.3f,
				EndDelay = 180f,
			});
			world.SpawnMessage(new GameMessage
			{
				StartDelay = 60f,
				Text1 = "COURSE CLEARED",
				Text1Y = 110f,
				CenterText1 = true,
				TextFlash = true,
				Text1Speed = 0.3f,
				EndDelay = 120f,
			});
			world.SpawnMessage(new GameMessage
			{
				StartDelay = 120f,
				Text1 = "PREPARE FOR NEXT RUN",
				Text1Y = 140f,
				CenterText1 = true,
				TextFlash = true,
				Text1Speed = 0.3f,
				EndDelay = 120f,
			});
		}
		// Stays true on every later column because the count holds at 40.
		if (_terrainCount == 40)
			world.ZonesCleared = true;
		return false;
	}

	private void SpawnRockyEnemies(GameWorld world, TerrainDir current, bool finish)
	{
		// Ground spawns are skipped on the city wall, where SpawnCityWallEnemy places them
		// instead.
		if (world.Zone != Zone.CityWall)
		{
			// The first flat tile after a slope or wall may get a rocket.
			if (current == TerrainDir.E && _lastTerrainFloor != TerrainDir.E)
			{
				if (world.Random(2) != 0)
				{
					world.Spawn(new Rocket(new Vector2(_terrainFloorX + 8f, _terrainFloorY)));
					_lastEnemyFloor = true;
				}
				else
					_lastEnemyFloor = false;
			}
			else if (current == TerrainDir.E && _lastTerrainFloor == TerrainDir.E)
			{
				// On runs of flat tiles, a ground target follows any slot left empty.
				if (!_lastEnemyFloor)
				{
					SpawnGroundTarget(world, _terrainFloorX - 8f, _terrainFloorY);
					_lastEnemyFloor = true;
				}
				else if (world.Playthrough > 1 || world.Random(1) == 0)
				{
					world.Spawn(new Rocket(new Vector2(_terrainFloorX + 8f, _terrainFloorY)));
					_lastEnemyFloor = true;
				}
				else
					_lastEnemyFloor = false;
			}
			else
			{
				_lastEnemyFloor = false;
			}
		}

		if (--_gunshipCountdown <= 0)
		{
			// Uses _terrainCeilingY even outside the caves, where it holds whatever value was last
			// assigned.
			float y = _terrainFloorY - (_terrainFloorY - _terrainCeilingY) / 2f;
			world.Spawn(new Gunship(new Vector2(_terrainFloorX, y)));
			_gunshipCountdown = world.Random(40) + 60;
		}

		if (!finish && world.Zone == Zone.Meteors && --_meteorCountdown <= 0)
		{
			// The Y offset from the camera top is in whole tile rows. The first playthrough starts
			// at 60; later playthroughs start at -60 with a wider range.
			int y = world.Playthrough == 1 ? 60 + world.Random(14) * GameConstants.TILE_SIZE : -60 + world.Random(20) * GameConstants.TILE_SIZE;
			world.Spawn(new Meteor(new Vector2(_terrainFloorX, world.CameraY + y)));
			_meteorCountdown = world.Random(world.Playthrough == 1 ? 2 : 1) + 1;
		}
	}

	private void SpawnGroundTarget(GameWorld world, float x, float y)
	{
		switch (world.Random(2))
		{
			case 0:
				world.Spawn(new MysteryTarget(new Vector2(x, y), world.Random(2)));
				break;
			case 1:
				world.Spawn(new RadarDish(new Vector2(x, y)));
				break;
			default:
				bool fuelBoost = world.Playthrough == 1 ? world.Random(2) == 0 : world.Random(1) == 0;
				world.Spawn(fuelBoost ? new FuelBoost(new Vector2(x, y)) : new FuelTank(new Vector2(x, y)));
				break;
		}
	}

	private void SpawnCityWallEnemy(GameWorld world)
	{
		// One tile right of the cursor and one tile above the city floor; rockets are shifted 8
		// further left.
		var pos = new Vector2(_terrainCityFloorX + GameConstants.TILE_SIZE, _terrainCityFloorY - GameConstants.TILE_SIZE);
		switch (world.Random(5))
		{
			case 0:
				world.Spawn(world.Playthrough > 1 && world.Random(1) == 0 ? new FuelBoost(pos) : new FuelTank(pos));
				_lastEnemyFloor = true;
				break;
			case 1:
				world.Spawn(new MysteryTarget(pos, world.Random(2)));
				_lastEnemyFloor = true;
				break;
			case 2:
				world.Spawn(new RadarDish(pos));
				_lastEnemyFloor = true;
				break;
			case 3:
			case 4:
				world.Spawn(new Rocket(pos + new Vector2(-8f, 0f)));
				break;
		}
	}

	private void SpawnInteriorEnemy(GameWorld world)
	{
		var pos = new Vector2(_terrainCityFloorX + GameConstants.TILE_SIZE, _terrainCityFloorY - GameConstants.TILE_SIZE);
		if (_lastRampart == 2)
		{
			switch (world.Random(4))
			{
				case 0:
					world.Spawn(new FuelTank(pos));
					_lastEnemyFloor = true;
					break;
				case 1:
					// An end base spawns only in the target zone, deep enough, while not
					// finishing, and when no live base exists; otherwise a mystery target takes
					// the slot.
					if (world.Zone == Zone.CityTarget &&
						_terrainCityFloorY > world.CameraY + 200f &&
						world.Random(1) != 0 &&
						!world.ZoneFinish &&
						!HasLivingEndBase(world))
						world.Spawn(new EndLevelBase(pos));
					else
						world.Spawn(new MysteryTarget(pos, world.Random(2)));
					_lastEnemyFloor = true;
					break;
				default:
					world.Spawn(new Rocket(pos + new Vector2(-8f, 0f)));
					break;
			}
		}
		else if (_lastRampart == 3 && !_lastEnemyFloor)
		{
			world.Spawn(new Rocket(pos + new Vector2(-8f, 0f)));
			_lastEnemyFloor = false;
		}
	}

	private static bool HasLivingEndBase(GameWorld world)
	{
		// Linear scan of all entities; any live EndLevelBase counts.
		foreach (Entity entity in world.Entities)
		{
			if (entity is EndLevelBase && entity.Alive)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Both directions stop one tile short of to, where the caller places the top or ceiling tile;
	/// x is always the city cursor.
	/// </summary>
	private void FillGap(GameWorld world, float from, float to, bool downward)
	{
		if (downward)
		{
			while (from - GameConstants.TILE_SIZE > to)
			{
				from -= GameConstants.TILE_SIZE;
				SpawnTile(world, _terrainCityFloorX, from, TerrainKind.BuildingMid);
			}
		}
		else
		{
			while (from + GameConstants.TILE_SIZE < to)
			{
				from += GameConstants.TILE_SIZE;
				SpawnTile(world, _terrainCityFloorX, from, TerrainKind.BuildingMid);
			}
		}
	}

	private static void SpawnTile(GameWorld world, float x, float y, TerrainKind kind, int buildingType = 0)
	{
		// Rounds to whole units so tiles placed from fractional, camera-derived cursors line up.
		world.Spawn(new TerrainTile(
			new Vector2(MathF.Round(x), MathF.Round(y)),
			kind,
			buildingType,
			world.TerrainColour));
	}

	private void AdvanceFloorFlat()
	{
		// After a climb (N or Ne), the next tile starts one tile right and one tile up. A previous
		// S leaves the cursor where it is.
		switch (_lastTerrainFloor)
		{
			case TerrainDir.N:
			case TerrainDir.Ne:
				_terrainFloorX += GameConstants.TILE_SIZE;
				_terrainFloorY -= GameConstants.TILE_SIZE;
				break;
			case TerrainDir.E:
			case TerrainDir.Se:
				_terrainFloorX += GameConstants.TILE_SIZE;
				break;
		}
	}

	private void AdvanceFloorUp()
	{
		// A rising slope starts where a flat tile would.
		AdvanceFloorFlat();
	}

	private void AdvanceFloorDown()
	{
		// After a right wall (S), the descent continues straight down without moving right.
		switch (_lastTerrainFloor)
		{
			case TerrainDir.N:
			case TerrainDir.Ne:
				_terrainFloorX += GameConstants.TILE_SIZE;
				break;
			case TerrainDir.E:
			case TerrainDir.Se:
				_terrainFloorX += GameConstants.TILE_SIZE;
				_terrainFloorY += GameConstants.TILE_SIZE;
				break;
			case TerrainDir.S:
				_terrainFloorY += GameConstants.TILE_SIZE;
				break;
		}
	}

	private void AdvanceCeilingFlat()
	{
		// After a descending ceiling tile, the next flat one sits one tile lower.
		switch (_lastTerrainCeiling)
		{
			case TerrainDir.Ne:
			case TerrainDir.E:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				break;
			case TerrainDir.Se:
			case TerrainDir.S:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				_terrainCeilingY += GameConstants.TILE_SIZE;
				break;
		}
	}

	private void AdvanceCeilingUp()
	{
		// After a descent, a rising ceiling tile moves right without lifting; otherwise it moves
		// right and up.
		switch (_lastTerrainCeiling)
		{
			case TerrainDir.N:
				_terrainCeilingY -= GameConstants.TILE_SIZE;
				break;
			case TerrainDir.Ne:
			case TerrainDir.E:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				_terrainCeilingY -= GameConstants.TILE_SIZE;
				break;
			case TerrainDir.Se:
			case TerrainDir.S:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				break;
		}
	}

	private void AdvanceCeilingDown()
	{
		switch (_lastTerrainCeiling)
		{
			case TerrainDir.Ne:
			case TerrainDir.E:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				break;
			case TerrainDir.Se:
			case TerrainDir.S:
				_terrainCeilingX += GameConstants.TILE_SIZE;
				_terrainCeilingY += GameConstants.TILE_SIZE;
				break;
		}
	}

	/// <summary>
	/// Picks a rising floor variant using Random(2).
	/// </summary>
	private static TerrainKind RandomFloorUp(GameWorld world) => world.Random(2) switch
	{
		0 => TerrainKind.FloorUp1,
		1 => TerrainKind.FloorUp2,
		_ => TerrainKind.FloorUpSpike
	};

	private static TerrainKind RandomFloorDown(GameWorld world) => world.Random(2) switch
	{
		0 => TerrainKind.FloorDown1,
		1 => TerrainKind.FloorDown2,
		_ => TerrainKind.FloorDownSpike
	};

	private static TerrainKind RandomCeilingUp(GameWorld world) => world.Random(2) switch
	{
		0 => TerrainKind.CeilingUp1,
		1 => TerrainKind.CeilingUp2,
		_ => TerrainKind.CeilingUpSpike
	};

	private static TerrainKind RandomCeilingDown(GameWorld world) => world.Random(2) switch
	{
		0 => TerrainKind.CeilingDown1,
		1 => TerrainKind.CeilingDown2,
		_ => TerrainKind.CeilingDownSpike
	};
}
