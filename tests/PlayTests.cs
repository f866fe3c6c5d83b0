/*
 * Plays the puzzle levels through the simulated world, pressing and dragging at screen points and
 * reading each frame's state line, which lists scene, caption, block groups with their counts and
 * open panels. The tests check selection, drops, winning, failing, level saving through the
 * "level" pref, scene changes, the sound singleton, screenshots and Unity Ads start-up. Each test
 * begins with World.Start at the level it needs.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests
{
    [Fact]
    public void StartOpensTheSavedLevelWithItsCaptionAndAsksForBanners()
    {
        World.Start(2);
        // The state line gives the scene, its caption, each group with its block count and the
        // open panels, followed by the group positions.
        Assert.Contains("scene=2 caption=第 2 关 groups=A:2,B:2 panels=\nA at 400,325\nB at 400,275\n", World.output.ToString());
        Assert.True(World.Until(() => World.switchAsked == 3), "levelloder, levelnumber and ui each ask the switch");
        Assert.True(World.Until("banner shown: YOUR_BANNER_CODE_ID"));
    }

    [Fact]
    public void PressingABlockSelectsItsGroupAndAnEmptyTileNothing()
    {
        World.Start(1);
        // 450,300 is an empty tile, so the drag moves nothing and A keeps both blocks.
        World.Line("press 450 300");
        World.Line("move 5 0");
        Assert.Contains("groups=A:2 ", World.Line("wait 20"));
        // 400,300 holds a block of A, so the drag moves the group and one block drops.
        World.Line("press 400 300");
        World.Line("move 5 0");
        Assert.Contains("groups=A:1 ", World.Line("wait 20"));
    }

    [Fact]
    public void DraggingRightDropsTheBlocksOneByOneAndWinsTheLevel()
    {
        World.Start(1);
        World.Line("press 400 300");
        World.Line("move 5 0");
        Assert.Contains("groups=A:1 panels=\n", World.Line("wait 20"));
        Assert.Equal(1, World.Count("SoundManager: AudioSource.Play"));
        // Twenty more frames drop the last block, with a second sound, and open the complete and
        // pop panels.
        Assert.Contains("groups= panels=lvlcom,pop\n", World.Line("wait 20"));
        Assert.Equal(2, World.Count("SoundManager: AudioSource.Play"));
        Assert.Equal(1, Object.FindObjectsOfType<counter>()[0].present);
        Assert.Equal(1, Time.timeScale);
        // Winning level 1 saves 2 as the next level.
        Assert.Equal(2, PlayerPrefs.GetInt("level", 0));
        World.Line("wait 5");
        // Level 1 shows no reward video, unlike level 2 below.
        Assert.Equal(0, World.Count("reward video shown"));

        World.Start(1);
        // With scenes 2 and 3 removed, the saved level stays at 1 after the same win.
        Engine.scenes.Remove(2);
        Engine.scenes.Remove(3);
        World.Line("press 400 300");
        World.Line("move 5 0");
        World.Line("wait 40");
        Assert.Equal(1, PlayerPrefs.GetInt("level", 0));
    }

    [Fact]
    public void ADiagonalDragOrADragTowardsABlockedSideMovesNothing()
    {
        World.Start(1);
        World.Line("press 400 300");
        // A diagonal drag (5,5) moves nothing, and neither does a leftward drag, since that side
        // is blocked.
        World.Line("move 5 5");
        Assert.Contains("groups=A:2 ", World.Line("wait 20"));
        World.Line("move -5 0");
        Assert.Contains("groups=A:2 ", World.Line("wait 20"));
        Assert.Equal(0, World.Count("AudioSource.Play"));
    }

    [Fact]
    public void WinningTheSecondLevelSavesTheThirdAndAsksForTheRewardVideo()
    {
        World.Start(2);
        // Level 2 has two groups, at 400,325 and 400,275, and each must be dragged out before the
        // level is won.
        World.Line("press 400 325");
        World.Line("move 5 0");
        World.Line("wait 40");
        World.Line("press 400 275");
        World.Line("move 5 0");
        Assert.Contains("panels=lvlcom,pop", World.Line("wait 40"));
        Assert.Equal(3, PlayerPrefs.GetInt("level", 0));
        Assert.True(World.Until("reward video shown: YOUR_REWARD_VIDEO_CODE_ID"));
    }

    [Fact]
    public void AGroupWalledInWithBlocksLeftFailsTheLevel()
    {
        World.Start(3);
        World.Line("press 400 300");
        World.Line("move 5 0");
        // On level 3 the group is walled in and keeps two blocks, so the fail panel opens.
        Assert.Contains("scene=3 caption=第 3 关 groups=A:2 panels=lvlfai\n", World.Line("wait 20"));
    }

    [Fact]
    public void NextLevelAndRestartLoadTheNextAndTheSameLevel()
    {
        World.Start(2);
        Assert.Contains("scene=3 caption=第 3 关 groups=A:2", World.Line("call ui.nextlevel"));
        World.Line("press 400 300");
        World.Line("move 5 0");
        World.Line("wait 20");
        // Restart reloads level 3 with group A back at 400,300.
        Assert.Contains("scene=3 caption=第 3 关 groups=A:2 panels=\nA at 400,300", World.Line("call ui.restart"));
        string missing = World.Line("call ui.nextlevel");
        // There is no scene 4, so the load error is logged and play stays on scene 3.
        Assert.Contains("Scene with build index 4 couldn't be loaded", missing);
        Assert.Contains("scene=3 ", missing);
    }

    [Fact]
    public void ALaterSoundManagerTakesOverOnceTheFirstIsGone()
    {
        World.Start(1);
        var first = SoundManager.Instance;
        World.Line("call ui.restart");
        // Restart destroys the first SoundManager, and the new scene's instance takes over.
        Assert.False(first);
        Assert.True(SoundManager.Instance);
        Assert.Same(Object.FindObjectsOfType<SoundManager>()[0], SoundManager.Instance);
    }

    [Fact]
    public void GAndHSaveNumberedScreenshotsAtOneAndFiveTimesTheScreen()
    {
        World.Start(1);
        // Resetting "number" makes the file suffixes 0, 1 and 2, counted across G and H alike.
        PlayerPrefs.SetInt("number", 0);
        World.Line("key G");
        World.Line("key H");
        World.Line("key G");
        string product = Application.productName;
        Assert.Equal((800, 600), Size(product + "_ScreenShot-800X600-0.png"));
        // H writes a HIGH file at five times the 800x600 screen, while the name keeps the screen
        // size.
        Assert.Equal((4000, 3000), Size(product + "_HIGH_ScreenShot-800X600-1.png"));
        Assert.Equal((800, 600), Size(product + "_ScreenShot-800X600-2.png"));
    }

    /// <summary>
    /// Reads the pixel size from the PNG's IHDR chunk, where width and height follow the 8-byte
    /// signature and the 8-byte chunk header as big-endian ints at offsets 16 and 20.
    /// </summary>
    static (int, int) Size(string name)
    {
        byte[] png = File.ReadAllBytes(name);
        return (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
    }

    [Fact]
    public void UnityAdsIsInitializedAtStartAndShownByShowing()
    {
        World.Start(1);
        // Start initializes Unity Ads in test mode, and unityads.showing logs a show for the same
        // game id.
        Assert.Contains("Unity Ads initialized: 1234567 (test mode)", World.output.ToString());
        Assert.Contains("Unity Ads shown: 1234567", World.Line("call unityads.showing"));
    }
}
