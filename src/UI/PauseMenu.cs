/*
 * Runs the pause overlay: a menu of three options moved with the vertical axis or the menu keys,
 * chosen with fire or bomb, and closed with pause. Open must be called each time the menu appears,
 * to reset the selection to the first option and start a short input delay. Update acts on the
 * world directly to resume, return to the title or request exit, and Draw tints the screen and
 * highlights the chosen option with the world's colour cycle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Audio;
using TerrainRaider.Resources;
namespace TerrainRaider.UI;
public sealed class PauseMenu
{
    private const int OPTION_COUNT=3;
    private int _selected;
    private float _debounce;
    public void Open(){_selected=0;_debounce=5;}
    public void Update(GameWorld world)
    {
        // The delay counts down once per Update and input is ignored while it stays positive, so
        // after Open the fifth call is the first that reads input, and each move starts the delay
        // again.
        if(_debounce>0)_debounce--;
        if(_debounce>0)return;
        // Adding OPTION_COUNT before the modulo keeps the result non-negative, so moving up from
        // option 0 gives (0-1+3)%3 = 2 and wraps to the last option.
        if(world.Input.YAxis<0||world.Context.IsMenuUpPressed()){_selected=(_selected-1+OPTION_COUNT)%OPTION_COUNT;_debounce=5;}
        else if(world.Input.YAxis>0||world.Context.IsMenuDownPressed()){_selected=(_selected+1)%OPTION_COUNT;_debounce=5;}
        else if(world.Input.FirePressed||world.Input.BombPressed)
        {
            // The case numbers follow the order of the option labels in Draw.
            switch(_selected){case 0:world.ResumeFromPause();break;case 1:world.ReturnToTitleFromPause();break;case 2:world.ExitRequested=true;break;}
        }
        else if(world.Input.PausePressed)world.ResumeFromPause();
    }
    public void Draw(SpriteBatch spriteBatch,ResourceManager resources,GameWorld world)
    {
        var font=resources.GetFont(ResourceKey.ArcadeFont);
        var pixel=resources.GetTexture(ResourceKey.WhitePixel);
        // Translucent dark-green wash (alpha 180) over the whole view, drawn even when the font is
        // missing.
        if(pixel!=null)spriteBatch.Draw(pixel,new Rectangle(0,0,(int)GameConstants.VIEW_WIDTH,(int)GameConstants.VIEW_HEIGHT),new Color(0,40,0,180));
        if(font==null)return;
        DrawCentered(spriteBatch,font,"PAUSED",100,Color.White);
        string[] options={"RETURN TO GAME","QUIT TO TITLE","QUIT TO DESKTOP"};
        for(int i=0;i<OPTION_COUNT;i++)
            DrawCentered(spriteBatch,font,options[i],160+i*30,i==_selected?world.ColourCycle():Color.White);
    }
    private static void DrawCentered(SpriteBatch sb,SpriteFont font,string text,float y,Color color)
    {
        var sz=ArcadeText.Measure(font,text);
        ArcadeText.Draw(sb,font,text,new((GameConstants.VIEW_WIDTH-sz.X)/2,y),color);
    }
}
