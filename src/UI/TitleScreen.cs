/*
 * Runs the attract-mode title sequence as a state machine over Instructions, ScoreRanking,
 * ScoreTable and Demo, with each mode lasting a number of Update calls counted by _timer. Begin
 * picks the first mode: after a game with a score, it inserts the score into the high-score table
 * and shows the ranking with the new entry highlighted. Update counts down and advances the mode;
 * in the score table it also moves the sprite animation counters and the timed text lines. Demo is
 * started by setting world.StartDemo, and Draw renders nothing for that mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;
namespace TerrainRaider.UI;
public sealed class TitleScreen
{
    /// <summary>
    /// One slot per score-table text line; the slots are null outside the score table, and Update
    /// and Draw skip null entries.
    /// </summary>
    private readonly GameMessage?[] _scoreTableLines=new GameMessage?[13];
    private float _timer;
    private TitleMode Mode { get; set; }
    private float _textCycle;
    private int _newScoreRank;
    private bool _scoreTableActive;
    /// <summary>
    /// The rocket counter starts at 4 because the table cycles rocket frames 4 to 6.
    /// </summary>
    private float _animRocket=4.0f,_animMissile,_animUfo,_animRadar,_animGunship;
    private bool _animRadarForward=true;
    /// <summary>
    /// With a score, the ranking runs for 600 updates and the returned rank is kept for the
    /// highlight. HighScore is then refreshed from the top rank. Without a score, the instructions
    /// run for 300.
    /// </summary>
    public void Begin(GameWorld world){ClearScoreTable();Mode=world.Score>0?TitleMode.ScoreRanking:TitleMode.Instructions;_timer=Mode==TitleMode.ScoreRanking?600:300;_textCycle=0;_newScoreRank=0;if(Mode==TitleMode.ScoreRanking){_newScoreRank=world.HighScores.TryInsert(world.Score);world.HighScore=world.HighScores.Ranks[0];}}
    public void Update(GameWorld world)
    {
        if(Mode==TitleMode.ScoreTable&&_scoreTableActive)UpdateScoreTable(world);
        // The mode changes on the call that brings the timer to zero or below.
        _timer--;
        if(_timer>0)return;
        switch(Mode)
        {
            case TitleMode.Instructions:
                Mode=TitleMode.ScoreRanking;
                _newScoreRank=0;
                _timer=300;
                break;
            case TitleMode.ScoreRanking:
                // Starting from Begin with a score, the order is ranking (600), then instructions
                // with Score reset to 0 and Fuel to 100, then ranking again (300, no highlight
                // because the rank was cleared), then the score table (1200).
                if(world.Score>0)
                {
                    world.Score=0;world.Fuel=100;
                    Mode=TitleMode.Instructions;_timer=300;
                }
                else
                {
                    Mode=TitleMode.ScoreTable;
                    _timer=1200;
                    BeginScoreTable();
                }
                break;
            case TitleMode.ScoreTable:
                ClearScoreTable();
                // Demo is entered only when recorded demo steps exist, otherwise the sequence goes
                // back to the instructions. The timer is not reset here, so an Update call made in
                // Demo mode moves straight to the instructions.
                if(world.Demo.StepCount>0){Mode=TitleMode.Demo;world.StartDemo=true;}
                else
                {
                    Mode=TitleMode.Instructions;_timer=300;
                }
                break;
            case TitleMode.Demo:
                Mode=TitleMode.Instructions;
                _timer=300;
                break;
        }
    }
    public void Draw(SpriteBatch spriteBatch,ResourceManager resources,GameWorld world)
    {
        var font=resources.GetFont(ResourceKey.ArcadeFont);
        if(font==null)return;
        switch(Mode)
        {
            case TitleMode.Instructions:
                DrawCentered(spriteBatch,font,"PLAY",70,Color.Yellow);
                DrawCentered(spriteBatch,font,"- TERRAIN RAIDER -",100,Color.Aqua);
                DrawCentered(spriteBatch,font,"HOW FAR CAN YOU INVADE",200,Color.Red);
                DrawCentered(spriteBatch,font,"THE ENEMY TERRAIN?",215,Color.Red);
                DrawCentered(spriteBatch,font,"v1.0.0",300,Color.Blue);
                DrawCentered(spriteBatch,font,"(C) JOHN Q SAMPLE, 2017 to 2026",315,Color.Blue);
                break;
            case TitleMode.ScoreRanking:DrawScoreRanking(spriteBatch,font,world);break;
            case TitleMode.ScoreTable:DrawScoreTable(spriteBatch,resources,font,world);break;
        }
    }
    private void BeginScoreTable()
    {
        ClearScoreTable();_scoreTableActive=true;
        _animRocket=4;_animMissile=0;_animUfo=0;_animRadar=0;_animRadarForward=true;_animGunship=0;
        // Sprite columns sit at 19.375 and 206.875 after the 0.625 scale, and each text line
        // starts 32 pixels to the right of its sprite.
        float x1=31*0.625f,x2=331*0.625f;
        float baseDelay=60f;
        // The start delays grow down the table (30, about 66.7, 102, 138 and so on), so the lines
        // appear one after another. EndDelay at float.MaxValue keeps each line on screen until the
        // table is cleared.
        _scoreTableLines[0]=Line("... 50 PTS",x1+32,100,baseDelay/2);
        _scoreTableLines[1]=Line("... 80 PTS",x1+32,135,baseDelay/0.9f);
        _scoreTableLines[2]=Line("... 90 PTS",x1+32,170,baseDelay*1.7f);
        _scoreTableLines[3]=Line("... 100 PTS",x1+32,205,baseDelay*2.3f);
        _scoreTableLines[4]=Line("... 120 PTS",x1+32,240,baseDelay*2.9f);
        _scoreTableLines[5]=Line("... 150 PTS + FUEL",x1+32,275,baseDelay*3.5f);
        _scoreTableLines[6]=Line("... 150 PTS + FUEL",x2+32,100,baseDelay*4.6f);
        _scoreTableLines[7]=Line("    + SPEED BOOST",x2+32,115,baseDelay*5.4f);
        _scoreTableLines[8]=Line("... 200 PTS",x2+32,150,baseDelay*6.3f);
        _scoreTableLines[9]=Line("... 800 PTS",x2+32,185,baseDelay*6.9f);
        _scoreTableLines[10]=Line("... MYSTERY",x2+32,220,baseDelay*7.5f);
        _scoreTableLines[11]=Line("... COLLECT FOR",x2+32,255,baseDelay*8.1f);
        _scoreTableLines[12]=Line("    WEAPONS BOOST",x2+32,270,baseDelay*8.7f);
    }
    private static GameMessage Line(string text,float x,float y,float startDelay)=>new()
    {
        Text1=text,Text1X=x,Text1Y=y,Text1Speed=0.3f,StartDelay=startDelay,EndDelay=float.MaxValue
    };
    private void ClearScoreTable(){_scoreTableActive=false;Array.Clear(_scoreTableLines);}
    private void UpdateScoreTable(GameWorld world)
    {
        // Each counter advances by a fraction per update and is cast to a frame in DrawScoreTable,
        // so the rocket steps 4,4,5,5,6,6 and then wraps back to 4.
        _animRocket+=0.5f;if(_animRocket>=7)_animRocket=4;
        _animMissile+=0.5f;if(_animMissile>=3)_animMissile=0;
        // The UFO counter can reach exactly 4 before it resets, and the clamp in DrawScoreTable
        // keeps that frame at 3.
        _animUfo+=0.25f;if(_animUfo>4)_animUfo=0;
        // The radar moves back and forth, rising by 0.1 to 8.9 and then falling to 0, which gives
        // frames 0 to 8 in both directions.
        if(_animRadarForward){_animRadar+=0.1f;if(_animRadar>=9.0){_animRadar=8.9f;_animRadarForward=false;}}
        else{_animRadar-=0.1f;if(_animRadar<0){_animRadar=0;_animRadarForward=true;}}
        _animGunship+=0.25f;if(_animGunship>5)_animGunship=0;
        foreach(var line in _scoreTableLines)line?.Update(world);
    }
    private void DrawScoreTable(SpriteBatch spriteBatch,ResourceManager resources,SpriteFont font,GameWorld world)
    {
        DrawCentered(spriteBatch,font,"- SCORE TABLE -",70,Color.Yellow);
        float s=0.625f;float x1=31*s,x2=331*s;
        DrawEnemy(spriteBatch,resources,ResourceKey.Rocket0,x1,115);
        // Each animated sprite key is the base key plus the clamped frame index.
        DrawEnemy(spriteBatch,resources,ResourceKey.Rocket0+Math.Clamp((int)_animRocket,4,6),x1,150);
        DrawEnemy(spriteBatch,resources,ResourceKey.Missile0+Math.Clamp((int)_animMissile,0,2),x1,185);
        DrawEnemy(spriteBatch,resources,ResourceKey.Ufo0+Math.Clamp((int)_animUfo,0,3),x1,220);
        DrawEnemy(spriteBatch,resources,ResourceKey.Radar0+Math.Clamp((int)_animRadar,0,8),x1,255);
        DrawEnemy(spriteBatch,resources,ResourceKey.FuelTank,x1,290);
        DrawEnemy(spriteBatch,resources,ResourceKey.FuelBoost,x2,115);
        DrawEnemy(spriteBatch,resources,ResourceKey.Gunship0+Math.Clamp((int)_animGunship,0,4),x2,165);
        DrawEnemy(spriteBatch,resources,ResourceKey.EndLevelBase,x2,200);
        DrawEnemy(spriteBatch,resources,ResourceKey.MysteryTarget,x2,235);
        DrawEnemy(spriteBatch,resources,ResourceKey.Parachute,x2,270);
        foreach(var line in _scoreTableLines)line?.Draw(spriteBatch,resources,world);
        DrawCentered(spriteBatch,font,"WASD - MOVE",315,Color.White);
        DrawCentered(spriteBatch,font,"SPACE - FIRE",330,Color.White);
        DrawCentered(spriteBatch,font,"ENTER - DROP BOMB",345,Color.White);
        DrawCentered(spriteBatch,font,"M - TOGGLE SOUND",360,Color.White);
    }
    private static void DrawEnemy(SpriteBatch spriteBatch,ResourceManager resources,ResourceKey key,float x,float y)
    {
        var t=resources.GetTexture(key);
        if(t==null)return;
        spriteBatch.Draw(t,new Vector2(x,y),null,Color.White,0,new Vector2(t.Width*0.5f,t.Height*0.5f),1,SpriteEffects.None,0);
    }
    private void DrawScoreRanking(SpriteBatch spriteBatch,SpriteFont font,GameWorld world)
    {
        DrawCentered(spriteBatch,font,"- SCORE RANKING -",70,Color.Yellow);
        // The index is incremented before use and wraps from 7 back to 2, so rows cycle through
        // colours 2 to 6 and the sixth row uses 2 again.
        int colourIndex=1;
        for(int i=0;i<10;i++)
        {
            string rank=i switch{0=>"1ST",1=>"2ND",2=>"3RD",_=>$"{i+1}TH"};
            colourIndex++;if(colourIndex==7)colourIndex=2;
            Color colour;
            // Ranks are compared as i+1, so rank 1 highlights the top row and a rank of 0
            // highlights no row.
            if(i+1==_newScoreRank)
            {
                // The highlight colour advances on each Draw call rather than each Update, and
                // wraps after passing 8.
                _textCycle+=0.2f;if(_textCycle>8)_textCycle=0;
                colour=GameWorld.ColourFromCycle(_textCycle);
            }
            else colour=GameWorld.ColourFromCycle(colourIndex);
            // Rows sit 25 apart, from y 100 for the first row to y 325 for the tenth.
            int y=75+(i+1)*25;
            ArcadeText.Draw(spriteBatch,font,rank,new(90f,y),colour);
            string score=$"{world.HighScores.Ranks[i]} PTS";
            var sz=ArcadeText.Measure(font,score);
            // Scores are right-aligned so that they end at x 315.
            ArcadeText.Draw(spriteBatch,font,score,new(315f-sz.X,y),colour);
        }
    }
    private static void DrawCentered(SpriteBatch sb,SpriteFont font,string text,float y,Color color)
    {
        float w=GameConstants.VIEW_WIDTH;
        var sz=ArcadeText.Measure(font,text);
        ArcadeText.Draw(sb,font,text,new((w-sz.X)/2,y),color);
    }
}
