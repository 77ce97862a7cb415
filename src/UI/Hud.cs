/*
 * Draws the in-game overlay every frame from the world's state: score and high score, the fuel
 * gauge, the sound icon and, in Game mode only, the spare-life icons and the current zone name.
 * Draw draws nothing if the font is missing, and skips any texture that fails to load. Horizontal
 * positions of the centre and right headings are multiplied by the view width divided by 640.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;
namespace TerrainRaider.UI;
public sealed class Hud
{
    public void Draw(SpriteBatch spriteBatch,ResourceManager resources,GameWorld world)
    {
        var font=resources.GetFont(ResourceKey.ArcadeFont);
        if(font==null)return;
        float w=GameConstants.VIEW_WIDTH,h=GameConstants.VIEW_HEIGHT;
        // Layout factor for a 640-wide design, so a view width of 1280 gives scale 2 and puts
        // "HIGH SCORE" at x 340.
        float scale=w/640f;
        bool gameplayHud=world.Mode is GameMode.Demo or GameMode.Game or GameMode.Paused;
        var pixel=resources.GetTexture(ResourceKey.WhitePixel);
        // The black strip, HUD_BAND tall, at the bottom of the view appears only in the gameplay
        // modes (Demo, Game, Paused), not on the title.
        if(gameplayHud&&pixel!=null)spriteBatch.Draw(pixel,new Rectangle(0,(int)(h-GameConstants.HUD_BAND),(int)w,(int)GameConstants.HUD_BAND),Color.Black);
        string score=world.Score.ToString();
        ArcadeText.Draw(spriteBatch,font,"1UP",new Vector2(30,5),Color.White);
        ArcadeText.Draw(spriteBatch,font,score,new Vector2(30,20),Color.Yellow);
        ArcadeText.Draw(spriteBatch,font,"HIGH SCORE",new(170*scale,5),Color.White);
        ArcadeText.Draw(spriteBatch,font,world.HighScore.ToString(),new(200*scale,20),Color.Yellow);
        ArcadeText.Draw(spriteBatch,font,"FUEL",new(400f*scale,5f),Color.White);
        var gauge0=resources.GetTexture(ResourceKey.FuelGauge0);
        var gauge1=resources.GetTexture(ResourceKey.FuelGauge1);
        float gaugeX=470*scale;
        if(gauge0!=null)spriteBatch.Draw(gauge0,new Vector2(gaugeX,10),Color.White);
        if(gauge1!=null)
        {
            // Fuel maps linearly to gauge pixels: 100 fuel gives 128 and 50 gives 64. Only the
            // left part of the full-gauge texture is drawn over the empty one, so zero or negative
            // fuel draws no fill.
            int fuelWidth=(int)(1.28f*world.Fuel);
            if(fuelWidth>0)spriteBatch.Draw(gauge1,new Vector2(gaugeX,10),new Rectangle(0,0,fuelWidth,gauge1.Height),Color.White);
        }
        var icon=resources.GetTexture(world.Settings.SoundEnabled?ResourceKey.SoundIcon1:ResourceKey.SoundIcon0);
        if(icon!=null)spriteBatch.Draw(icon,new Vector2(w-30f,10),Color.White);
        if(world.Mode==GameMode.Game)
        {
            var life=resources.GetTexture(ResourceKey.Player0);
            if(life!=null)
            {
                // The ship in play is not counted, so Lives 3 shows two icons at x 50 and 95, and
                // the value is clamped so zero lives never gives a negative count.
                int lives=Math.Max(0,world.Lives-1);
                for(int i=0;i<lives;i++)
                    spriteBatch.Draw(life,new Vector2(50+i*45,h-10),null,Color.White,0,new Vector2(life.Width/2f,life.Height/2f),1,SpriteEffects.None,0);
            }
            // Any zone not listed maps to an empty string, which the length check below uses to
            // skip the label.
            string zoneText=world.Zone switch{Zone.Mountains=>"MOUNTAIN ZONE",Zone.Caves=>"CAVE ZONE",Zone.Meteors=>"METEOR ZONE",Zone.CityWall=>"CITY WALL ZONE",Zone.CityInterior=>"CITY INTERIOR ZONE",Zone.CityTarget=>"MISSION TARGET ZONE",Zone.Cleared=>"CLEARED",_=>""};
            if(zoneText.Length>0)
            {
                var sz=ArcadeText.Measure(font,zoneText);
                // Right-aligns the zone name against the view's right edge, 25 pixels above the
                // bottom.
                ArcadeText.Draw(spriteBatch,font,zoneText,new(w-sz.X,h-25),Color.Yellow);
            }
        }
        // Flashing switches on and off, so the label blinks instead of staying on screen.
        if(world.GodMode&&world.Flashing)ArcadeText.Draw(spriteBatch,font,"GOD MODE",new(470*scale,25),Color.White);
        if(world.DebugMode)ArcadeText.Draw(spriteBatch,font,$"Z:{world.Zone} S:{world.GameStep}",new(470*scale,40),Color.White);
        if((world.Mode is GameMode.Title or GameMode.Demo)&&world.Flashing)DrawCentered(spriteBatch,font,"- PRESS FIRE TO BEGIN -",375,Color.Yellow);
    }
    private static void DrawCentered(SpriteBatch sb,SpriteFont font,string text,float y,Color color)
    {
        float w=GameConstants.VIEW_WIDTH;
        var sz=ArcadeText.Measure(font,text);
        ArcadeText.Draw(sb,font,text,new((w-sz.X)/2,y),color);
    }
}
