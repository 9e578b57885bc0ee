/*
 * Builds the one playable scene. Init loads the music and sound effects, creates the title texts
 * and the ball with its BallController, then has LevelGenerator lay out the course. LevelGenerator
 * chains pattern creators: each places pieces one Space apart from a start point and returns the
 * position of its last piece, and the next segment is offset from there. The object creators build
 * each bubble, obstacle, rotator or signpost as a GameObject tree and add only its root to
 * GameObjects. The audio handles are shared with the ball and bubble components, and Dispose frees
 * all of them.
 */
using System;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.BMFont;
using IxdaTec.Core.Components;
using IxdaTec.Ggj.Components;
using SDL2;

namespace IxdaTec.Ggj;

public class MainScene(string name) : Scene(name)
{
    /// <summary>
    /// Up moves toward negative Y, because screen Y grows downward; Down moves toward positive Y.
    /// </summary>
    public enum Direction
    {
        Up,
        Right,
        Down,
        Left
    }

    // Public
    public FontRenderer TitleRenderer;
    public FontRenderer DescriptionRenderer;

    // Private
    private IntPtr _musicTrack;

    /// <summary>
    /// These handles are loaded in Init and passed into BallController and Bubble, which play them.
    /// </summary>
    private IntPtr _sfxPopBubble01;
    private IntPtr _sfxPopBubble02;
    private IntPtr _sfxPopBubbleWooze01;
    private IntPtr _sfxPopBubbleWooze02;
    private IntPtr _sfxWoose01;
    private IntPtr _sfxWoose02;
    private IntPtr _sfxWoose03;
    private IntPtr _sfxWoose04;
    private IntPtr _sfxDie01;
    private IntPtr _sfxDie02;
    private IntPtr _sfxDie03;
    private IntPtr _sfxDie04;
    private IntPtr _sfxRespawn;

    /// <summary>
    /// Grid step between neighbouring pieces.
    /// </summary>
    private const float Space = 92;

    public override void Dispose()
    {
        // Every handle loaded in Init is freed here. The components built in Init keep copies of
        // these IntPtr values.
        base.Dispose();
        SDL_mixer.Mix_FreeMusic(_musicTrack);

        SDL_mixer.Mix_FreeChunk(_sfxPopBubble01);
        SDL_mixer.Mix_FreeChunk(_sfxPopBubble02);
        SDL_mixer.Mix_FreeChunk(_sfxPopBubbleWooze01);
        SDL_mixer.Mix_FreeChunk(_sfxPopBubbleWooze02);
        SDL_mixer.Mix_FreeChunk(_sfxWoose01);
        SDL_mixer.Mix_FreeChunk(_sfxWoose02);
        SDL_mixer.Mix_FreeChunk(_sfxWoose03);
        SDL_mixer.Mix_FreeChunk(_sfxWoose04);
        SDL_mixer.Mix_FreeChunk(_sfxDie01);
        SDL_mixer.Mix_FreeChunk(_sfxDie02);
        SDL_mixer.Mix_FreeChunk(_sfxDie03);
        SDL_mixer.Mix_FreeChunk(_sfxDie04);
        SDL_mixer.Mix_FreeChunk(_sfxRespawn);
    }

    public override void Init()
    {
        _musicTrack = SDL_mixer.Mix_LoadMUS("Assets/Music/Bubbles.ogg");

        _sfxPopBubble01 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/PopBubble01.ogg");
        _sfxPopBubble02 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/PopBubble02.ogg");
        _sfxPopBubbleWooze01 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/PopBubbleWooze01.ogg");
        _sfxPopBubbleWooze02 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/PopBubbleWooze02.ogg");
        _sfxWoose01 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh01.ogg");
        _sfxWoose02 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh02.ogg");
        _sfxWoose03 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh03.ogg");
        _sfxWoose04 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh04.ogg");
        _sfxDie01 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Die01.ogg");
        _sfxDie02 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Die02.ogg");
        _sfxDie03 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Die03.ogg");
        _sfxDie04 = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Die04.ogg");
        _sfxRespawn = SDL_mixer.Mix_LoadWAV("Assets/Sfx/Respawn.ogg");
        // Loops forever (-1) after a 2000 ms fade-in.
        SDL_mixer.Mix_FadeInMusic(_musicTrack, -1, 2000);

        TitleRenderer = new(FontLoader.Load("Assets/Fonts/m6x11.fnt"), Atlas.Fontsm6x11_0);
        DescriptionRenderer = new(FontLoader.Load("Assets/Fonts/m3x6.fnt"), Atlas.Fontsm3x6_0);

        GameObject gameTitle = new GameObject("Game Title");
        gameTitle.AddComponent(new TextBox("Deep", TitleRenderer));
        // Y grows downward, so the subtitle at 90 sits 26 units below the title at 64.
        gameTitle.Transform.Position = new Vector3(0, 64, 0);
        
        GameObject gameSubTitle = new GameObject("Game SubTitle");
        gameSubTitle.AddComponent(new TextBox("a small tale\naim and press A to jump\npress B to reset", DescriptionRenderer));
        gameSubTitle.Transform.Position = new Vector3(0, 90, 0);
        
        GameObject ball = new GameObject("Ball");
        ball.AddComponent(new Sprite(Atlas.SpritesBallIdle01));
        Animation ballAnimation = new Animation();
        ball.AddComponent(ballAnimation);
        // Four woosh handles and four die handles go in as arrays, and BallController picks from
        // each at random.
        BallController ballController = new BallController(ballAnimation, Atlas.SpritesBallJump, [_sfxWoose01, _sfxWoose02, _sfxWoose03, _sfxWoose04], [_sfxDie01, _sfxDie02, _sfxDie03, _sfxDie04], _sfxRespawn);
        ball.AddComponent(ballController);
        // The ball starts 32 units above the first bubble, which LevelGenerator places at the
        // origin, so it falls onto that bubble.
        ball.Transform.Position = new Vector3(0, -32, 0);

        GameObjects.Add(gameTitle);
        GameObjects.Add(gameSubTitle);
        GameObjects.Add(ball);
        
        LevelGenerator(10, ballController);
    }

    private void LevelGenerator(int amount, BallController ballController)
    {
        // lastPos holds the end of each segment. The next segment starts one Space right of or
        // above it, which keeps pieces on the 92-unit grid. Example: the first line ends at (0,
        // -276), and the second starts at (92, -276) and ends at (184, -276).
        Vector3 lastPos = Vector3.Zero;

        // Linha Simples
        lastPos = CreateLine(ballController, Vector3.Zero, 4, Direction.Up);
        // Signs are placed relative to lastPos. 138 down lands between the second and third
        // bubbles of the first line, at (0, -138); 46 up sits just above its top bubble.
        CreateTabela("At first there was a ball..", lastPos + new Vector3(0, 138, 0));
        CreateTabela("later bubbles appeared..", lastPos + new Vector3(0, -46, 0));
        
        // Segunda parte
        lastPos += new Vector3(Space, 0, 0);
        lastPos = CreateLine(ballController, lastPos, 2, Direction.Right);
        CreateTabela("even obstacles!..", lastPos + new Vector3(0, -46, 0));
        
        lastPos += new Vector3(Space, 0, 0);
        // Starts at (276, -276): two bubbles one Space apart, with an obstacle between them at
        // (322, -276).
        lastPos = CreateSingleLineObstacle(ballController, lastPos, Direction.Right);
        
        // Double Jump
        lastPos += new Vector3(0, -Space, 0);
        CreateTabela("suddenly double jump..", lastPos + new Vector3(0, -46, 0));
        // Starts at (368, -368). The obstacle fills the middle slot at (368, -460), leaving 184
        // units between the two bubbles.
        lastPos = CreateDoubleLineObstacle(ballController, lastPos, Direction.Up);
        
        // Outro Bloco
        lastPos += new Vector3(Space, 0, 0);
        CreateTabela("and sounds started echoing..", lastPos + new Vector3(0, -46, 0));
        // From (460, -552): bubbles at both ends, 184 apart, with obstacles one and two thirds of
        // the way along.
        lastPos = CreateDoubleLineDoubleObstacle(ballController, lastPos, Direction.Right);
        
        // Primeiro Thingy
        lastPos += new Vector3(0, -Space, 0);
        lastPos = CreateDoubleLineDoubleObstacle(ballController, lastPos, Direction.Up);
        CreateTabela("things could now rotate!..", lastPos + new Vector3(0, -46, 0));
        lastPos += new Vector3(Space, 0, 0);
        // The middle slot gets a two-obstacle rotator; the hard variant below uses the
        // four-obstacle one.
        lastPos = CreateDoubleLineRotatedThingy(ballController, lastPos, Direction.Right);
        
        // Ultimo Blocaok
        CreateTabela("and like that..", lastPos + new Vector3(0, -46, 0));
        // The sign above is placed before lastPos moves up, so it sits over the rotator line's
        // last bubble.
        lastPos += new Vector3(0, -Space, 0);
        lastPos = CreateLine(ballController, lastPos, 2, Direction.Up);
        
        // Hard Thing
        lastPos += new Vector3(0, -Space, 0);
        lastPos = CreateDoubleLineRotatedThingy(ballController, lastPos, Direction.Up, hard: true);
        CreateTabela("during the game jam :)", lastPos + new Vector3(0, -46, 0));
        // A second sign one Space above the first continues the closing text.
        CreateTabela("i repaired my engine", lastPos + new Vector3(0, -92, 0));
        
    }

    #region Object Creators
    /// <summary>
    /// Builds a bubble with two arrow children. The Bubble component is handed the arrow Sprites,
    /// the bubble's Animation, two pop sounds and two wooze sounds.
    /// </summary>
    private void CreateBubble(BallController ballController, Vector3 position)
    {
        // Bola padrão
        GameObject bubble = new GameObject("Bubble");
        Sprite bubbleSprite = new Sprite(Atlas.SpritesBubbleIdle01);
        bubble.AddComponent(bubbleSprite);
        Animation bubbleAnimation = new Animation();
        bubble.AddComponent(bubbleAnimation);
        
        // Setinha Item
        GameObject upArrow = new GameObject("Arrow", bubble);
        Sprite upArrowSprite = new Sprite(Atlas.SpritesBubbleArrow);
        upArrow.AddComponent(upArrowSprite);
        
        // Setinha Woosh
        GameObject doubleArrow = new GameObject("Arrow", bubble);
        Sprite doubleArrowSprite = new Sprite(Atlas.SpritesBubbleArrowDown);
        doubleArrow.AddComponent(doubleArrowSprite);
        
        Bubble bubbleComponent = new Bubble(ballController, 
            bubbleAnimation, 
            Atlas.SpritesBubbleIdle, 
            Atlas.SpritesBubbleActive, 
            upArrowSprite,
            [_sfxPopBubble01, _sfxPopBubble02],
            [_sfxPopBubbleWooze01, _sfxPopBubbleWooze02],
            doubleArrowSprite);
        bubble.AddComponent(bubbleComponent);

        bubble.Transform.Position = position;
        GameObjects.Add(bubble);
    }

    /// <summary>
    /// A single obstacle. When autoRotate is true it also gets an AutoRotate(2) component.
    /// </summary>
    private void CreateObstacle(BallController ballController, Vector3 position, bool autoRotate = true)
    {
        GameObject obstacle = new GameObject("Obstacle");
        Sprite obstacleSprite = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle.AddComponent(obstacleSprite);
        
        Obstacle blockComponent = new Obstacle(ballController, obstacleSprite);
        obstacle.AddComponent(blockComponent);
        
        if (autoRotate)
            obstacle.AddComponent(new AutoRotate(2));
        
        obstacle.Transform.Position = position;
        GameObjects.Add(obstacle);
    }

    /// <summary>
    /// Both obstacles are children of an empty pivot, at ±Space/2 = ±46 on X. The pivot carries its
    /// own AutoRotate as well as any on the obstacles, and only the pivot is placed at position and
    /// added to the scene.
    /// </summary>
    private void CreateDoubleObstacleRotator(BallController ballController, Vector3 position, bool autoRotate = true)
    {
        GameObject pivot = new GameObject("ObstaclePivot");
        
        GameObject obstacle = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle.AddComponent(obstacleSprite);
        
        Obstacle blockComponent = new Obstacle(ballController, obstacleSprite);
        obstacle.AddComponent(blockComponent);

        if (autoRotate)
            obstacle.AddComponent(new AutoRotate(2));
        
        obstacle.Transform.Position = new Vector3(Space/2, 0, 0);
        
        GameObject obstacle2 = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite2 = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle2.AddComponent(obstacleSprite2);
        
        Obstacle blockComponent2 = new Obstacle(ballController, obstacleSprite2);
        obstacle2.AddComponent(blockComponent2);
        
        if (autoRotate)
            obstacle2.AddComponent(new AutoRotate(2));
        
        obstacle2.Transform.Position = new Vector3(-Space/2, 0, 0);

        pivot.AddComponent(new AutoRotate(2));
        pivot.Transform.Position = position;
        GameObjects.Add(pivot);
    }

    /// <summary>
    /// Like the double rotator, with two more obstacles at ±46 on Y, making a cross of four around
    /// the pivot.
    /// </summary>
    private void CreateQuadObstacleRotator(BallController ballController, Vector3 position, bool autoRotate = true)
    {
        GameObject pivot = new GameObject("ObstaclePivot");
        
        GameObject obstacle = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle.AddComponent(obstacleSprite);
        
        Obstacle blockComponent = new Obstacle(ballController, obstacleSprite);
        obstacle.AddComponent(blockComponent);

        if (autoRotate)
            obstacle.AddComponent(new AutoRotate(2));
        
        obstacle.Transform.Position = new Vector3((Space/2), 0, 0);
        
        GameObject obstacle2 = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite2 = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle2.AddComponent(obstacleSprite2);
        
        Obstacle blockComponent2 = new Obstacle(ballController, obstacleSprite2);
        obstacle2.AddComponent(blockComponent2);
        
        if (autoRotate)
            obstacle2.AddComponent(new AutoRotate(2));
        
        obstacle2.Transform.Position = new Vector3(-(Space/2), 0, 0);
        
        GameObject obstacle3 = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite3 = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle3.AddComponent(obstacleSprite3);
        
        Obstacle blockComponent3 = new Obstacle(ballController, obstacleSprite3);
        obstacle3.AddComponent(blockComponent3);
        
        if (autoRotate)
            obstacle3.AddComponent(new AutoRotate(2));
        
        obstacle3.Transform.Position = new Vector3(0, -(Space/2), 0);
        
        GameObject obstacle4 = new GameObject("ObstacleRight", pivot);
        Sprite obstacleSprite4 = new Sprite(Atlas.SpritesEnemiesBlock01, true);
        obstacle4.AddComponent(obstacleSprite4);
        
        Obstacle blockComponent4 = new Obstacle(ballController, obstacleSprite4);
        obstacle4.AddComponent(blockComponent4);
        
        if (autoRotate)
            obstacle4.AddComponent(new AutoRotate(2));
        
        obstacle4.Transform.Position = new Vector3(0, Space/2, 0);

        pivot.AddComponent(new AutoRotate(2));
        pivot.Transform.Position = position;
        GameObjects.Add(pivot);
    }

    /// <summary>
    /// A signpost sprite with a text child 8 units above its centre, written in the description
    /// font.
    /// </summary>
    private void CreateTabela(string text, Vector3 position)
    {
        GameObject signpost = new GameObject("TextBox");
        Sprite signpostSprite = new Sprite(Atlas.SpritesTextBox01);
        signpost.AddComponent(signpostSprite);

        GameObject signpostText = new GameObject("Text", signpost);
        signpostText.AddComponent(new TextBox(text, DescriptionRenderer));
        signpostText.Transform.Position = new Vector3(0, -8, 0);
        
        signpost.Transform.Position = position;
        GameObjects.Add(signpost);
    }
    #endregion

    #region Pattern Creators
    /// <summary>
    /// Places amount bubbles, the i-th at startPos + i * Space along direction, and returns the
    /// last one's position. With amount 0 nothing is placed and Vector3.Zero is returned, not
    /// startPos.
    /// </summary>
    private Vector3 CreateLine(BallController ballController, Vector3 startPos, int amount, Direction direction)
    {
        var last = Vector3.Zero;
        for (int i = 0; i < amount; i++)
        {
            switch (direction)
            {
                case Direction.Up:
                    last = startPos + new Vector3(0, -Space * i, 0);
                    break;
                case Direction.Right:
                    last = startPos + new Vector3(Space * i, 0, 0);
                    break;
                case Direction.Down:
                    last = startPos + new Vector3(0, Space * i, 0);
                    break;
                case Direction.Left:
                    last = startPos + new Vector3(-Space * i, 0, 0);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
            
            CreateBubble(ballController, last);
        }

        return last;
    }

    /// <summary>
    /// Always places two bubbles, with an obstacle at the midpoint, half a Space from each.
    /// </summary>
    private Vector3 CreateSingleLineObstacle(BallController ballController, Vector3 startPos, Direction direction)
    {
        var last = Vector3.Zero;
        for (int i = 0; i < 2; i++)
        {
            switch (direction)
            {
                case Direction.Up:
                    last = startPos + new Vector3(0, -Space * i, 0);
                    break;
                case Direction.Right:
                    last = startPos + new Vector3(Space * i, 0, 0);
                    break;
                case Direction.Down:
                    last = startPos + new Vector3(0, Space * i, 0);
                    break;
                case Direction.Left:
                    last = startPos + new Vector3(-Space * i, 0, 0);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
            
            CreateBubble(ballController, last);
        }
        // (last - startPos) / 2 is half a Space along the direction: 46 units for Right.
        CreateObstacle(ballController, startPos + ((last - startPos) / 2));

        return last;
    }

    /// <summary>
    /// Three slots one Space apart: bubbles at the ends and an obstacle in the middle. The returned
    /// end is 2 * Space from startPos.
    /// </summary>
    private Vector3 CreateDoubleLineObstacle(BallController ballController, Vector3 startPos, Direction direction)
    {
        var last = Vector3.Zero;
        for (int i = 0; i < 3; i++)
        {
            switch (direction)
            {
                case Direction.Up:
                    last = startPos + new Vector3(0, -Space * i, 0);
                    break;
                case Direction.Right:
                    last = startPos + new Vector3(Space * i, 0, 0);
                    break;
                case Direction.Down:
                    last = startPos + new Vector3(0, Space * i, 0);
                    break;
                case Direction.Left:
                    last = startPos + new Vector3(-Space * i, 0, 0);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
            
            if (i == 1)
                CreateObstacle(ballController, last);
            else
                CreateBubble(ballController, last);
        }

        return last;
    }

    /// <summary>
    /// The middle slot is left empty, and two obstacles split the 184-unit gap into thirds.
    /// </summary>
    private Vector3 CreateDoubleLineDoubleObstacle(BallController ballController, Vector3 startPos, Direction direction)
    {
        var last = Vector3.Zero;
        for (int i = 0; i < 3; i++)
        {
            switch (direction)
            {
                case Direction.Up:
                    last = startPos + new Vector3(0, -Space * i, 0);
                    break;
                case Direction.Right:
                    last = startPos + new Vector3(Space * i, 0, 0);
                    break;
                case Direction.Down:
                    last = startPos + new Vector3(0, Space * i, 0);
                    break;
                case Direction.Left:
                    last = startPos + new Vector3(-Space * i, 0, 0);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
            
            if (i != 1)
                CreateBubble(ballController, last);
        }
        // With Right from (460, -552), last is (644, -552), so the obstacles land at about (521.3,
        // -552) and (582.7, -552).
        CreateObstacle(ballController, startPos + (last - startPos) * 1 / 3);
        CreateObstacle(ballController, startPos + (last - startPos) * 2 / 3);

        return last;
    }

    /// <summary>
    /// Bubbles go in the end slots. The middle slot gets the four-obstacle rotator when hard is
    /// true, otherwise the two-obstacle one.
    /// </summary>
    private Vector3 CreateDoubleLineRotatedThingy(BallController ballController, Vector3 startPos, Direction direction, bool hard = false)
    {
        var last = Vector3.Zero;
        for (int i = 0; i < 3; i++)
        {
            switch (direction)
            {
                case Direction.Up:
                    last = startPos + new Vector3(0, -Space * i, 0);
                    break;
                case Direction.Right:
                    last = startPos + new Vector3(Space * i, 0, 0);
                    break;
                case Direction.Down:
                    last = startPos + new Vector3(0, Space * i, 0);
                    break;
                case Direction.Left:
                    last = startPos + new Vector3(-Space * i, 0, 0);
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
            
            if (i != 1)
                CreateBubble(ballController, last);
            else if (hard)
                CreateQuadObstacleRotator(ballController, last);
            else
                CreateDoubleObstacleRotator(ballController, last);
        }

        return last;
    }
    #endregion
}
