/*
 * Drives the game through Host by typed inputs and checks the text screen, the board rows,
 * PlayerPrefs and the console log. Console.SetOut is process-wide, so the assembly attribute turns
 * off parallel tests to keep one test's log out of another's. Host.Do acts at once. Calls made
 * straight on SILevelManager or Ads need EnginePlayer.RunFrames before their effect shows on the
 * board.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What a player does, played through example/'s scenes.
public class PlayTests
{
    /// <summary>
    /// Collects every console line written after the constructor, such as "sound: ..." and "ad:
    /// ...", for Count.
    /// </summary>
    StringWriter mOutput = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test. Every test therefore redirects the console before
    /// Host.Start, so start-up sounds such as main_bg are counted.
    /// </summary>
    public PlayTests()
    {
        Console.SetOut(mOutput);
        Host.Start();
    }

    /// <summary>
    /// A non-null return from Host.Do for any input fails the test at that input.
    /// </summary>
    static void Do(params string[] inputs)
    {
        foreach (string input in inputs)
            Assert.Null(Host.Do(input));
    }

    /// <summary>
    /// L, R and U map to left, right and up. Any other character, D included, becomes "down".
    /// </summary>
    static void Play(string moves)
    {
        foreach (char move in moves)
            Do(move == 'L' ? "left" : move == 'R' ? "right" : move == 'U' ? "up" : "down");
    }

    /// <summary>
    /// Matches a whole screen line exactly, so "Level_comp/next" does not match a longer line.
    /// Absence checks use Assert.DoesNotContain, which searches the whole screen text instead.
    /// </summary>
    static bool Shows(string line)
    {
        return Host.Screen().Split('\n').Contains(line);
    }

    /// <summary>
    /// Trims the trailing newline so there is no empty last row. Row 0 is the top row, in the same
    /// order as the level data rows.
    /// </summary>
    static string[] Board()
    {
        return Host.Board().TrimEnd('\n').Split('\n');
    }

    /// <summary>
    /// Counts occurrences in the log by splitting it: "a x a" split on "a" gives three parts, so
    /// the count is 2.
    /// </summary>
    int Count(string text)
    {
        return mOutput.ToString().Split(text).Length - 1;
    }

    /// <summary>
    /// Before any frames run, locked worlds are listed as disabled. After 60 frames the same lines
    /// appear without "disabled".
    /// </summary>
    [Fact]
    public void StartOpensWorldOneAndUnlocksTheOthersOnceARewardedVideoLoads()
    {
        Assert.True(Shows("title [title]"));
        Assert.True(Shows("world_menu/Container/w1 [world]"));
        Assert.True(Shows("world_menu/Container/w2 [world_lock] disabled"));
        Assert.True(Shows("world_menu/Container/w5 [world_lock] disabled"));
        Assert.Equal(1, Count("sound: main_bg"));
        EnginePlayer.RunFrames(60);
        Assert.True(Shows("world_menu/Container/w2 [world_lock]"));
        Assert.True(Shows("world_menu/Container/w5 [world_lock]"));
    }

    /// <summary>
    /// Choosing world 3 plays one rewarded video and stores "w3" = 1. World 3's first button reads
    /// 21, which fits ten levels per world: (3 - 1) * 10 + 1.
    /// </summary>
    [Fact]
    public void ALockedWorldUnlocksThroughTheRewardedVideo()
    {
        EnginePlayer.RunFrames(60);
        Do("w3");
        Assert.Equal(1, Count("ad: rewarded video"));
        Assert.Equal(1, PlayerPrefs.GetInt("w3", 0));
        Assert.True(Shows("Level_menu/world_text \"World 3\""));
        Assert.True(Shows("Level_menu/Level1/Text \"21\""));
        Do("back");
        Assert.True(Shows("world_menu/Container/w3 [world]"));
    }

    /// <summary>
    /// Tapping locked Level2 leaves the level menu open. Finishing Level1 with RRR ticks it,
    /// unlocks Level2 and moves the lock to Level3.
    /// </summary>
    [Fact]
    public void LevelMenuOpensEachLevelOnceTheOneBeforeIsCompleted()
    {
        Do("w1");
        Assert.DoesNotContain("Level_menu/Level1/tick", Host.Screen());
        Assert.True(Shows("Level_menu/Level2/tick [lock]"));
        Do("Level2");
        Assert.True(Shows("Level_menu/world_text \"World 1\""));
        Do("Level1", "ok");
        Play("RRR");
        Do("home");
        Assert.True(Shows("Level_menu/Level1/tick [tick]"));
        Assert.DoesNotContain("Level_menu/Level2/tick", Host.Screen());
        Assert.True(Shows("Level_menu/Level3/tick [lock]"));
        Do("back");
        Assert.True(Shows("world_menu/Container/w1 [world]"));
        Assert.DoesNotContain("Level_menu", Host.Screen());
    }

    /// <summary>
    /// Each cell value indexes the string " #$.@ *": 1 gives '#', 4 gives '@', 6 gives '*'. Board
    /// row r must therefore equal data row r.
    /// </summary>
    [Fact]
    public void ALevelStartsWithItsBoardTheRightWayUp()
    {
        Do("w1", "Level1");
        int[,] data = SILevelLocalMeta.GetLevelMeta(1);
        string[] board = Board();
        Assert.Equal(data.GetLength(0), board.Length);
        for (int r = 0; r < data.GetLength(0); r++)
            for (int c = 0; c < data.GetLength(1); c++)
                Assert.Equal(" #$.@ *"[data[r, c]], board[r][c]);
        Assert.True(Shows("level \"Level : 1\""));
        Assert.True(Shows("best_move \"\""));
        Assert.True(Shows("tutorial \"Push every egg onto a nest\""));
        Assert.Equal(1, Count("sound: game_bg"));
    }

    /// <summary>
    /// Cell names are "x,y", so "0,4" is data row 0, column 0. One sprite name is skipped and the
    /// last remaining sprite on that cell is compared.
    /// </summary>
    [Fact]
    public void BrickTilesFollowTheirNeighbours()
    {
        Do("w1", "Level1");
        Func<string, string> tile = cell => GameObject.Find("Level(Clone)").transform.Cast<Transform>()
            .Where(b => b.gameObject.name == cell).Select(b => b.GetComponent<Image>().sprite.name).Last(s => s != "jungle_tileset_284");
        Assert.Equal("jungle_tileset_307", tile("0,4"));
        Assert.Equal("jungle_tileset_383", tile("6,0"));
        Assert.Equal("jungle_tileset_308", tile("3,0"));
        Assert.Equal("single_block_64", tile("3,1"));
    }

    /// <summary>
    /// Setting PlayerPrefs "2" marks level 2 done, which unlocks Level3. The direct button calls
    /// act only after RunFrames, and rows 1 to 3 then show where the three moves left the player
    /// and egg.
    /// </summary>
    [Fact]
    public void MovingPushesAnEggAndCountsTheStep()
    {
        Do("w1", "Level1", "ok", "right");
        Assert.Equal("# @$ .#", Board()[2]);
        Assert.True(Shows("move \"Step : 1\""));
        Assert.Equal(1, Count("sound: footstep"));
        Assert.Equal(1, Count("sound: move_block"));
        PlayerPrefs.SetInt("2", 1);
        Do("home", "Level3");
        SILevelManager.Instance.UpBtnPressed();
        SILevelManager.Instance.DownBtnPressed();
        SILevelManager.Instance.RightBtnPressed();
        EnginePlayer.RunFrames(60);
        Assert.Equal(new[] { "#  $  #", "# .   #", "#   @$#" }, Board()[1..4]);
    }

    /// <summary>
    /// In URDD, the last D would push the egg from row 3 into the bottom wall. It is refused, so
    /// only 3 steps count. Nests are blanked so only the player and the egg are compared.
    /// </summary>
    [Fact]
    public void WallsAndEggsStopThePlayerAndCountNoStep()
    {
        Do("w1", "Level1", "ok", "left");
        Assert.True(Shows("move \"Step : 0\""));
        Play("URDD");
        Assert.True(Shows("move \"Step : 3\""));
        Assert.Equal(new[] { "#######", "#     #", "# @   #", "# $#  #", "#######" }, Board().Select(r => r.Replace('.', ' ')));
        PlayerPrefs.SetInt("4", 1);
        Do("home", "Level5");
        Play("RDURRDDL");
        string[] before = Board();
        Do("left");
        Assert.True(Shows("move \"Step : 8\""));
        Assert.Equal(before, Board());
    }

    /// <summary>
    /// RRR pushes the egg onto the nest ('*') and stores 3 under key "1". After completion, a left
    /// press changes nothing. A 5-step replay shows Best 3 and leaves the stored 3 unchanged.
    /// </summary>
    [Fact]
    public void CompletingALevelShowsTheWindowAndKeepsTheBestScore()
    {
        Do("w1", "Level1", "ok");
        Play("RRR");
        Assert.Equal("#   @*#", Board()[2]);
        Assert.True(Shows("Level_comp/move \"Step : 3\""));
        Assert.True(Shows("Level_comp/best_move \"Best : 3\""));
        Assert.True(Shows("Level_comp/next"));
        Assert.DoesNotContain("Level_comp/home", Host.Screen());
        Assert.DoesNotContain("controller", Host.Screen());
        Assert.True(SILevelManager.Instance.mParticle.isPlaying);
        Assert.Equal(1, Count("sound: egg_in_nest"));
        Assert.Equal(1, Count("sound: level_completed"));
        Assert.Equal(3, PlayerPrefs.GetInt("1", -1));
        SILevelManager.Instance.LeftBtnPressed();
        EnginePlayer.RunFrames(60);
        Assert.True(Shows("move \"Step : 3\""));
        Do("restart");
        Assert.True(Shows("best_move \"Best : 3\""));
        Play("UDRRR");
        Assert.True(Shows("Level_comp/move \"Step : 5\""));
        Assert.True(Shows("Level_comp/best_move \"Best : 3\""));
        Assert.Equal(3, PlayerPrefs.GetInt("1", -1));
    }

    /// <summary>
    /// PlayerPrefs "9" unlocks Level10. Completing world 1's last level offers home instead of
    /// next, and home reopens world 1 with Level10 ticked.
    /// </summary>
    [Fact]
    public void TheTenthLevelOffersHomeWhichReopensItsWorld()
    {
        PlayerPrefs.SetInt("9", 1);
        Do("w1", "Level10", "ok");
        Play("RDLUUULLLDDRRLLDDRRURUUDLDDLLUURRDRURUULL");
        Assert.True(Shows("Level_comp/home"));
        Assert.DoesNotContain("Level_comp/next", Host.Screen());
        Do("Level_comp/home");
        Assert.True(Shows("Level_menu/world_text \"World 1\""));
        Assert.True(Shows("Level_menu/Level10/tick [tick]"));
    }

    /// <summary>
    /// UDR then one undo restores the start board, since UD returns the player to the start cell.
    /// The second undo is free. The third asks for a video. After "yes", two more free undos pass
    /// without the popup.
    /// </summary>
    [Fact]
    public void UndoPutsBackTwiceFreeThenOnceMoreForARewardedVideo()
    {
        Do("w1", "Level1", "ok");
        string[] start = Board();
        Play("UDR");
        Do("undo");
        Assert.Equal(start, Board());
        Assert.True(Shows("move \"Step : 2\""));
        Do("undo", "undo");
        Assert.True(Shows("move \"Step : 1\""));
        Assert.True(Shows("undoMove_popuo \"Watch a video for one more undo?\""));
        Do("no");
        Assert.DoesNotContain("undoMove_popuo", Host.Screen());
        Do("undo", "yes");
        Assert.Equal(1, Count("ad: rewarded video"));
        Assert.True(Shows("move \"Step : 0\""));
        Play("UD");
        Do("undo", "undo");
        Assert.True(Shows("move \"Step : 0\""));
        Assert.DoesNotContain("undoMove_popuo", Host.Screen());
        Do("restart");
        SILevelManager.Instance.RightBtnPressed();
        SILevelManager.Instance.UndoMove();
        EnginePlayer.RunFrames(60);
        Assert.Equal(start, Board());
    }

    /// <summary>
    /// "next" loads level 2 and shows one interstitial, and level 2 has no tutorial. Restart adds
    /// no interstitial. Esc back to the level menu adds the second one.
    /// </summary>
    [Fact]
    public void RestartNextAndHomeLoadTheirScenesWithAnInterstitialEverySecondStart()
    {
        Do("w1", "Level1", "ok");
        Play("RRR");
        Do("next");
        EnginePlayer.RunFrames(60);
        Assert.True(Shows("level \"Level : 2\""));
        Assert.Equal(1, Count("ad: interstitial"));
        Assert.DoesNotContain("tutorial", Host.Screen());
        Do("up", "restart");
        EnginePlayer.RunFrames(60);
        Assert.True(Shows("level \"Level : 2\""));
        Assert.True(Shows("move \"Step : 0\""));
        Assert.Equal(1, Count("ad: interstitial"));
        Do("esc");
        Assert.True(Shows("Level_menu/world_text \"World 1\""));
        Assert.Equal(2, Count("ad: interstitial"));
    }

    /// <summary>
    /// Esc on the world menu asks to exit. From the level menu, esc returns to the world menu.
    /// "exit" sets EnginePlayer.quitRequested.
    /// </summary>
    [Fact]
    public void EscapeOnTheMainMenuAsksToExitOrGoesBack()
    {
        Do("esc");
        Assert.True(Shows("exit_game \"Exit the game?\""));
        Do("no");
        Assert.DoesNotContain("exit_game", Host.Screen());
        Do("w1", "esc");
        Assert.True(Shows("world_menu/Container/w1 [world]"));
        Assert.DoesNotContain("Level_menu", Host.Screen());
        Do("esc", "exit");
        Assert.True(EnginePlayer.quitRequested);
    }

    /// <summary>
    /// Two ShowInterstitial_SE calls must give two closed messages, the first one included, which
    /// comes before Request_Interstitial_SE. The reward message carries the amount 1 from
    /// Reward.Amount. Availability must still hold after the video has played.
    /// </summary>
    [Fact]
    public void AdsPublicCallsWorkOnTheAdsStandIn()
    {
        Do("w1", "Level1");
        Ads.instance.InitializeBanner();
        Ads.instance.ShowBanner();
        Ads.instance.HideBanner();
        Assert.Equal(1, Count("ad: banner ca-app-pub-3940256099942544/6300978111 shown"));
        Assert.Equal(1, Count("ad: banner ca-app-pub-3940256099942544/6300978111 hidden"));
        Ads.instance.ShowInterstitial_SE();
        Ads.instance.Request_Interstitial_SE();
        Ads.instance.ShowInterstitial_SE();
        Assert.Equal(2, Count("HandleOn_SE_InterstitialClosed event received"));
        Ads.instance.Request_Interstitial_GP();
        Ads.instance.ShowInterstitial_GP();
        Assert.Equal(1, Count("HandleOn_GP_InterstitialClosed event received"));
        Ads.instance.RewardedAdRequest();
        Assert.True(Ads.instance.CheckRewardedVideoAvailability());
        Ads.instance.Show_Rewarded_Video();
        Assert.Equal(1, Count("HandleRewardBasedVideoRewarded event received for 1 reward"));
        Assert.Equal(1, Count("Rewarded Video Complete Called"));
        Assert.True(Ads.instance.CheckRewardedVideoAvailability());
    }
}
