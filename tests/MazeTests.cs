/*
 * Plays the campaign maze and the mystic maze through a Host.Player. Each test seeds maze floors,
 * stages and a deck into the account, reaches the maze stage, the maze or the mystic hub, then
 * taps bricks and buttons and checks both the shown UI and the account state and call log the
 * server keeps. Floor builds one floor's JSON from cell items and wall indexes, and Floors stores
 * floors under a map id in State["maze"]. Covered and At read the board back from Show() and from
 * object positions. PlayOut, Awards and Tap step through the battle result, the sliding award
 * boxes and the guide dialogues in the order they appear, asserting each one before tapping it.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// Map 2's maze (Twisted Grove, 3 floors) from the campaign map, and the mystic maze from the lobby. A seeded floor has
// no walls unless given; cell = x + 8y, brick_<y><x>; items: 1 empty, 2 chest, 3 monster, 4 down-stairs, 5 up-stairs.
public class MazeTests
{
    /// <summary>
    /// First() is the player's own account, the only one these tests make.
    /// </summary>
    static Account Mine(Host.Player player) => player.Server.Accounts.Values.First();

    /// <summary>
    /// Unix seconds, used to set the mystic maze's openUntil.
    /// </summary>
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>
    /// Row then column: cell 9 gives 9 / 8 = 1 and 9 % 8 = 1, so brick_11; cell 27 gives brick_33.
    /// </summary>
    static string Brick(int cell) => "MazeShow/m_pobjMaze/m_pobjBricks/brick_" + cell / 8 + cell % 8;

    /// <summary>
    /// The trailing newline matches the cover line only when it has no text and no child path after
    /// it.
    /// </summary>
    static bool Covered(Host.Player player, int cell) => player.Show().Contains(Brick(cell) + "/Item_cover(Clone)\n");

    // A floor of 8x4 cells: items at cells, the rest empty; horizontal walls (WallRows x+7y) at rows. An unfinished
    // one also holds a chest at cell 29 and a monster at cell 30, as many as the server's floors hold but one chest.
    static JsonObject Floor(bool finished, int[] rows, params (int Cell, int Item)[] items)
    {
        // All 32 cells start as 1 (empty).
        var cells = Enumerable.Repeat(1, 32).ToArray();
        // The chest and monster go in before the given items, so an item at cell 29 or 30 replaces
        // them.
        if (!finished) (cells[29], cells[30]) = (2, 3);
        foreach (var (cell, item) in items) cells[cell] = item;
        // 28 row walls is 7 gaps per row times 4 rows, where index x + 7y is the wall right of
        // cell (x, y). The 24 column walls, 3 gaps per column times 8 columns at index y + 3x, are
        // all left at 0 here.
        var walls = new int[28];
        foreach (int r in rows) walls[r] = 1;
        return new JsonObject
        {
            ["IsFinish"] = finished, ["WallRows"] = new JsonArray(walls.Select(w => (JsonNode)w).ToArray()),
            ["WallCols"] = new JsonArray(new int[24].Select(w => (JsonNode)w).ToArray()),
            ["Items"] = new JsonArray(cells.Select(i => (JsonNode)i).ToArray()),
        };
    }

    // A floor with the down-stairs at cell 1 (where the piece comes up) and the up-stairs next to it at cell 2.
    static JsonObject Stairs(bool finished) => Floor(finished, new int[0], (1, 4), (2, 5));

    static void Floors(Account account, string map, params JsonObject[] floors)
    {
        // Floors are keyed "1", "2" and so on in the order given. The map's entry replaces any
        // floors seeded before for that map, and State["maze"] is created if it is missing.
        var maze = new JsonObject();
        for (int i = 0; i < floors.Length; i++) maze[(i + 1).ToString()] = floors[i];
        ((account.State["maze"] ??= new JsonObject()).AsObject())[map] = maze;
    }

    // Maps 2-8's mazes cleared (their top floor finished), so the mystic maze is open for its two hours.
    static void AllCleared(Account account)
    {
        // Floor counts are 3 for maps 2-3, 4 for maps 4-5, 5 for maps 6-7 and 6 for map 8, all
        // finished.
        foreach (var (map, count) in new[] { ("2", 3), ("3", 3), ("4", 4), ("5", 4), ("6", 5), ("7", 5), ("8", 6) })
            Floors(account, map, Enumerable.Range(0, count).Select(_ => Stairs(true)).ToArray());
        // openUntil 7230 seconds ahead is two hours and 30 seconds, so the hub timer starts at
        // 02:00:. restTime 3 is the buy count the buy-time test sees drop to 2.
        account.State["mystic"] = new JsonObject { ["openUntil"] = Now + 7230, ["restTime"] = 3 };
    }

    // Stages 1-8 won (map 2's boss beaten), a default deck of two level-15 Town Archers, and the win once shared (no
    // share box after a win).
    static void MapTwoFinished(Account account)
    {
        var stages = new JsonArray();
        // Ids 1-4 go on map "1" and ids 5-8 on map "2", all with three stars and no counter-attack
        // due.
        for (int id = 1; id <= 8; id++)
            stages.Add(new JsonObject
            {
                ["MapStageDetailId"] = id.ToString(), ["MapStageId"] = id <= 4 ? "1" : "2", ["FinishedStage"] = 3, ["CounterAttackTime"] = 0,
            });
        account.State["stages"] = stages;
        NewGame.Archers(account);
        account.State["shared"] = true;
    }

    // The campaign map on map 2 (finished), its maze stage's window open.
    static Host.Player AtMazeStage(Action<Account> seed = null)
    {
        var player = MapStageTests.AtMap(account =>
        {
            MapTwoFinished(account);
            seed?.Invoke(account);
        });
        player.Click("MapUI_en/m_pobjGrid/ButtonMap002");
        // On map 2, the first chapter button is the maze stage.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        return player;
    }

    // Map 2's maze entered: its first floor shown.
    static Host.Player InMaze(Action<Account> seed = null)
    {
        var player = AtMazeStage(seed);
        player.Call("MazeUI_en", "OnClickEnter", null);
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  1/3"));
        return player;
    }

    // A fight begun plays out at double speed: the auto button ends the manual rounds; the result box is agreed to.
    static string PlayOut(Host.Player player)
    {
        // Unlike the map tests' PlayOut, this one asserts that each step shows and agrees to the
        // result itself.
        Assert.True(player.Shows("BattleGround/m_pobjDefender/m_pobjLabelNickName  "));
        player.Click("BattleGround/m_pobjAccelerateButton");
        player.Click("BattleGround/m_pobjAutoButton");
        Assert.True(player.Shows("Battle_Result_MsgBox", 40f));
        string result = player.Show();
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        return result;
    }

    // The award boxes shown one after another, each tapped away once it has slid in.
    static List<string> Awards(Host.Player player, int count)
    {
        var shown = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // The message names which box failed to become tappable.
            Assert.True(player.Until(() => player.Find("Slider_MsgBox").GetComponent<UnityEngine.Collider>().enabled), "award " + (i + 1));
            // The text after the title's two-space separator, so "…m_pobjLabelTitle  Maze cleared!
            // Coins +1000" gives "Maze cleared! Coins +1000"; a title with a further two-space gap
            // is cut there.
            shown.Add(player.Show().Split('\n').First(l => l.Contains("m_pobjLabelTitle  ")).Split("  ")[1]);
            player.Click("Slider_MsgBox");
            // Waiting up to 3 seconds for the box to leave lets the next loop find the next box
            // rather than the one just tapped.
            player.Until(() => !player.Show().Contains("Slider_MsgBox/"), 3f);
        }
        return shown;
    }

    // The lobby of a level-10 player past the tutorial but for the maze's guides 7 and 8, the news closed.
    static Host.Player AtLobby(Action<Account> seed = null)
    {
        var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "10";
            // FreshStep leaves out keys 7 and 8, so the maze guides are still pending; the hub
            // test checks that opening the hub writes them.
            account.User["FreshStep"] = new JsonObject
            {
                ["1"] = "22", ["2"] = "17", ["3"] = "18", ["4"] = "13", ["5"] = "16", ["6"] = "5", ["9"] = "9", ["10"] = "4",
            };
            MapTwoFinished(account);
            seed?.Invoke(account);
        });
        // Here Shows is called without a time limit, unlike AtMap's 5-second wait.
        if (player.Shows("ActivityInterface"))
            player.Key(UnityEngine.KeyCode.Escape);
        return player;
    }

    static Host.Player AtHub(Action<Account> seed = null)
    {
        var player = AtLobby(seed);
        // mistery_button opens the mystic hub; its own-maze item marks the hub as loaded.
        player.Click("MainInterface/m_objActivityList/mistery_button");
        Assert.True(player.Shows("MysticMazeUI/m_MyMaze/myMazeItem(Clone)"));
        return player;
    }

    [Fact]
    public void EnteringAFinishedMapsMazeShowsItsFirstFloorUncoveredRoundThePiece()
    {
        using var player = AtMazeStage();
        Assert.Contains("MazeUI_en/m_pobjName  Twisted Grove", player.Show());
        player.Call("MazeUI_en", "OnClickEnter", null);
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  1/3"));
        string show = player.Show();
        Assert.Contains("MazeShow/m_pobjName  Twisted Grove", show);
        Assert.Contains("MazeShow/m_pobjLabelTreasure  0/2", show);
        Assert.Contains("MazeShow/m_pobjLabelMob  0/1", show);

        // The floor the server made: the piece stands on its down-stairs, each neighbour uncovered but behind a wall.
        JsonNode floor = Mine(player).State["maze"]["2"]["1"];
        // IndexOf(4) finds the down-stairs where the piece stands; for example cell 10 gives x 2
        // and y 1.
        int at = floor["Items"].AsArray().Select(i => (int)i).ToList().IndexOf(4), x = at % 8, y = at / 8;
        var neighbours = new List<(int Cell, bool Wall)>();
        // A neighbour is added only inside the 8x4 board, with the wall index between the two
        // cells: right WallRows[x+7y], left WallRows[x-1+7y], below WallCols[y+3x], above
        // WallCols[y-1+3x].
        if (x < 7) neighbours.Add((at + 1, (int)floor["WallRows"][x + 7 * y] == 1));
        if (x > 0) neighbours.Add((at - 1, (int)floor["WallRows"][x - 1 + 7 * y] == 1));
        if (y < 3) neighbours.Add((at + 8, (int)floor["WallCols"][y + 3 * x] == 1));
        if (y > 0) neighbours.Add((at - 8, (int)floor["WallCols"][y - 1 + 3 * x] == 1));
        foreach (var (cell, wall) in neighbours) Assert.Equal(wall, Covered(player, cell));
        // Uncovered are the piece's own cell, hence 31 rather than 32, and its unwalled
        // neighbours. In a corner with one of its two neighbours walled, 30 cells stay covered.
        Assert.Equal(31 - neighbours.Count(n => !n.Wall), Enumerable.Range(0, 32).Count(c => Covered(player, c)));
        // Entering made the maze.php/Info call.
        Assert.Contains("maze.php/Info", player.Server.Calls);
    }
    [Fact]
    public void ATappedUncoveredCellWalksThePieceThereUncoveringItsNeighboursAndTheWallsBetween()
    {
        // A wall between cells 9 and 10; the piece starts on cell 1, above cell 9.
        using var player = InMaze(account => Floors(account, "2", Floor(false, new[] { 8 }, (1, 4), (27, 5))));
        Assert.False(Covered(player, 9));
        Assert.True(Covered(player, 17));
        int calls = player.Server.Calls.Count;

        // Walking onto 9 uncovers 17 and 8; 10 stays covered behind the wall, which now shows its
        // sprite.
        player.Click(Brick(9));
        Assert.True(player.Until(() => !Covered(player, 17)));
        string show = player.Show();
        Assert.False(Covered(player, 8));
        Assert.True(Covered(player, 10));
        Assert.Contains("MazeShow/m_pobjMaze/m_pobjWallHorzs/wall_11/m_pobjSprite\n", show);
        // The call count is unchanged, so the walk made no server call.
        Assert.Equal(calls, player.Server.Calls.Count);
    }

    [Fact]
    public void ATappedCoveredCellDoesNothing()
    {
        // With no walls, cell 17 is still covered and not next to the piece on cell 1.
        using var player = InMaze(account => Floors(account, "2", Floor(false, new int[0], (1, 4), (27, 5))));
        player.Click(Brick(17));
        // 1.2 seconds is long enough for a walk to have shown, had the tap started one.
        player.Wait(1.2f);
        Assert.True(Covered(player, 17));
        Assert.True(Covered(player, 25));
        Assert.True(Covered(player, 10));
    }

    [Fact]
    public void AChestWonGivesItsAwardsAndIsGone()
    {
        // A chest at cell 2, next to the piece, is fought for.
        using var player = InMaze(account => Floors(account, "2", Floor(false, new int[0], (1, 4), (2, 2), (27, 5))));
        Account mine = Mine(player);
        int energy = Battle.Int(mine.User["Energy"]), coins = Battle.Int(mine.User["Coins"]), cards = mine.State["cards"].AsArray().Count;
        player.Click(Brick(2));
        string result = PlayOut(player);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  150", result);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelExp  20", result);
        Assert.Equal(new[] { "You got a card: Goblin Runner" }, Awards(player, 1));
        string show = player.Show();
        Assert.Contains("MazeShow/m_pobjLabelTreasure  1/2", show);
        Assert.DoesNotContain("m_pobjItems/Item_icon(Clone)", show);
        // The energy counter in the main bar shows the 2 spent, out of 50.
        Assert.Contains("MainInterface/Energy/Value  " + (energy - 2) + "/50", show);
        Assert.Equal(energy - 2, Battle.Int(mine.User["Energy"]));
        Assert.Equal(coins + 150, Battle.Int(mine.User["Coins"]));
        Assert.Equal(cards + 1, mine.State["cards"].AsArray().Count);
        // The chest's cell is back to 1, empty.
        Assert.Equal(1, (int)mine.State["maze"]["2"]["1"]["Items"][2]);
    }
    [Fact]
    public void WithoutEnergyBelowLevel20AFightStartsTheEnergyGuideInstead()
    {
        using var player = InMaze(account =>
        {
            // Energy 1 is below the 2 a fight costs.
            account.User["Energy"] = 1;
            Floors(account, "2", Floor(false, new int[0], (1, 4), (2, 2), (27, 5)));
        });
        player.Click(Brick(2));
        Assert.True(player.Shows("ShowStaminaEmpty_Dialog/m_strlabelContent  You are out of energy! It comes back over time, and you can buy more at once."));
        // No maze.php/Battle call was made, so the fight never began.
        Assert.DoesNotContain("maze.php/Battle", player.Server.Calls);
        player.Click("ShowStaminaEmpty_Dialog");
        Assert.Contains("ClickAddStimateBtn_Dialog", player.Show());
        player.Click("MainInterface/Energy/Buy");
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy 20 energy for 100 gems?", player.Show());
        // The energy guide leaves no guide running and sets HaveDoPurchaseGuide.
        Assert.False(GuideSystem.Instance.InAnyGuide);
        Assert.True(UserSettings.HaveDoPurchaseGuide);
    }

    // Guide 7 from the maze stage's first tap into the maze; guide 8 once up-stairs are uncovered; both kept.
    [Fact]
    public void TheMazeGuidesLeadIntoTheMazeAndToItsStairs()
    {
        using var player = MapStageTests.AtMap(account =>
        {
            MapTwoFinished(account);
            // FreshStep comes from NewGame.PastTheGuides in AtMap, which runs before this seed;
            // removing 7 and 8 leaves both maze guides pending.
            account.User["FreshStep"].AsObject().Remove("7");
            account.User["FreshStep"].AsObject().Remove("8");
            Floors(account, "2", Floor(false, new int[0], (1, 4), (3, 5)));
        });
        player.Click("MapUI_en/m_pobjGrid/ButtonMap002");
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.Equal(new[] { "What is this place?", "A maze. Its floors hide chests and monsters." }, Tap(player, 2));
        Assert.True(player.Shows("ClickMazeButton_Dialog"));
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.True(player.Shows("ClickMazeEntrance_Dialog"));
        player.Call("MazeUI_en", "OnClickEnter", null);
        Assert.Equal(new[] { "It's dark in here...", "Explore every room. The maze resets each day." }, Tap(player, 2));
        // Guide 7 is stored as "7" once its dialogues are tapped through.
        Assert.Equal("7", (string)Mine(player).User["FreshStep"]["7"]);

        // Walking to cell 2 uncovers its neighbour, cell 3, the up-stairs, which starts guide 8.
        player.Click(Brick(2));
        Assert.Equal(new[] { "Stairs! Where do they lead?", "Each floor of the maze goes deeper. The deeper, the richer the spoils.", "Then down we go!" },
            Tap(player, 3));
        // Guide 8 is stored as "3", written by the server after its last dialogue.
        Assert.True(player.Until(() => (string)Mine(player).User["FreshStep"]["8"] == "3"));
        Assert.False(GuideSystem.Instance.InAnyGuide);
    }

    // The piece stands on the cell.
    static bool At(Host.Player player, int cell) => player.Find("MazeShow/m_pobjMaze/MazePlayer").transform.localPosition
        == player.Find(Brick(cell)).transform.localPosition + player.Find("MazeShow/m_pobjMaze/m_pobjBricks").transform.localPosition;

    [Fact]
    public void StairsLeadUpAndDownAndTheTopFloorsStairsWonClearTheMaze()
    {
        using var player = InMaze(account => Floors(account, "2", Stairs(true), Stairs(true), Stairs(false)));
        // The up-stairs at cell 2 lead to floor 2, where the piece comes up on the down-stairs at
        // cell 1.
        player.Click(Brick(2));
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  2/3"));
        Assert.True(At(player, 1));
        player.Click(Brick(9));
        Assert.True(player.Until(() => At(player, 9)));
        // Going down puts the piece on floor 1's up-stairs at cell 2, not its down-stairs.
        player.Click(Brick(1));
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  1/3"));
        Assert.True(At(player, 2));
        // The piece already stands on cell 2, so it steps to 3 and back onto 2 to use the
        // up-stairs.
        player.Click(Brick(3));
        Assert.True(player.Until(() => At(player, 3)));
        player.Click(Brick(2));
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  2/3"));
        player.Click(Brick(2));
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  3/3"));

        // The top floor is unfinished, so its up-stairs are won by a fight, and two clear awards
        // follow.
        player.Click(Brick(2));
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  120", PlayOut(player));
        Assert.Equal(new[] { "Maze cleared! Coins +1000", "Maze cleared! You got a card: Moon Huntress" }, Awards(player, 2));
        Assert.True(player.Shows("OK_MsgBox/m_pobjLabel  You have cleared every floor of this maze!"));
        Assert.True((bool)Mine(player).State["maze"]["2"]["3"]["IsFinish"]);
        // Agreeing to the clear message closes the maze and returns to the maze stage window.
        player.Click("OK_MsgBox/m_objAgree");
        Assert.True(player.Until(() => !player.Show().Contains("MazeShow")));
        Assert.Contains("MazeUI_en/m_pobjName  Twisted Grove", player.Show());
    }

    [Fact]
    public void TheMysticHubShowsTheMazesItsOwnAndItsTimeAndMarksTheMazeGuidesDone()
    {
        using var player = AtHub(AllCleared);
        string show = player.Show();
        string[] names = { "Twisted Grove", "Goblin Tunnels", "Ice Caverns", "Cinder Labyrinth", "Drowned Ruins", "Cloud Maze", "Endless Halls" };
        // m_Mazes0 to m_Mazes6 list maps 2 to 8 in order.
        for (int i = 0; i < names.Length; i++)
            Assert.Contains("MysticMazeUI/m_Mazes" + i + "/mazeItem(Clone)/m_strlabelName  " + names[i], show);
        Assert.Contains("MysticMazeUI/m_MyMaze/myMazeItem(Clone)", show);
        // openUntil 7230 seconds ahead shows as 02:00: on the timer.
        Assert.Contains("MysticMazeUI/m_labelT  02:00:", show);
        Assert.True(player.Until(() => (string)Mine(player).User["FreshStep"]["8"] == "3"));
        Assert.Equal("7", (string)Mine(player).User["FreshStep"]["7"]);
    }

    [Fact]
    public void ASubMazeOpensThatMapsMazeAndTheHubAsksAgainOnReturn()
    {
        using var player = AtHub();
        // With no seed the sub-mazes are not cleared; m_Mazes1 is map 3, whose first floor the
        // server makes on entry.
        player.Call("MysticMazeUI/m_Mazes1/mazeItem(Clone)", "OnClickMaze", null);
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  1/3"));
        Assert.Contains("MazeShow/m_pobjName  Goblin Tunnels", player.Show());
        Assert.NotNull(Mine(player).State["maze"]["3"]["1"]);
        player.Call("MazeShow", "Backward", null);
        // Backward returns to the hub, which asks the server again, so ShowMysticMaze has been
        // called twice: once on opening and once on return.
        Assert.True(player.Until(() => player.Server.Calls.Count(c => c == "maze.php/ShowMysticMaze") == 2));
        Assert.Contains("MysticMazeUI/m_Mazes1/mazeItem(Clone)/m_strlabelName  Goblin Tunnels", player.Show());
    }

    [Fact]
    public void AClearedSubMazeDoesNotOpen()
    {
        // Map 2's three floors are all finished, so its entry, m_Mazes0, is refused without an
        // Info call.
        using var player = AtHub(account => Floors(account, "2", Stairs(true), Stairs(true), Stairs(true)));
        player.Call("MysticMazeUI/m_Mazes0/mazeItem(Clone)", "OnClickMaze", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You have already cleared this maze.", player.Show());
        Assert.DoesNotContain("maze.php/Info", player.Server.Calls);
    }

    [Fact]
    public void TheOpenMysticMazeIsFoughtOnItsOwnFloorsToItsClear()
    {
        using var player = AtHub(account =>
        {
            AllCleared(account);
            // Map "100" holds the mystic maze's own floors; only the third is unfinished.
            Floors(account, "100", Stairs(true), Stairs(true), Stairs(false));
        });
        player.Call("MysticMazeUI/m_MyMaze/myMazeItem(Clone)", "OnClickMaze", null);
        // Entering shows floor 3, the unfinished one.
        Assert.True(player.Shows("MazeShow/m_pobjLabelFloor  3/3"));
        Assert.Contains("MazeShow/m_pobjName  Mystic Maze", player.Show());
        player.Click(Brick(2));
        PlayOut(player);
        Assert.Equal(2, Awards(player, 2).Count);
        Assert.True(player.Shows("OK_MsgBox/m_pobjLabel  You have cleared the Mystic Maze!"));
        Assert.True((bool)Mine(player).State["maze"]["100"]["3"]["IsFinish"]);
    }

    [Fact]
    public void TheClosedMysticMazeDoesNotOpen()
    {
        using var player = AtHub();
        // Without AllCleared the mystic maze is closed, and no MysticMazeInfo call is made.
        player.Call("MysticMazeUI/m_MyMaze/myMazeItem(Clone)", "OnClickMaze", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Clear all seven mazes to open the Mystic Maze.", player.Show());
        Assert.DoesNotContain("maze.php/MysticMazeInfo", player.Server.Calls);
    }

    [Fact]
    public void BuyingTimeKeepsTheMysticMazeOpenLongerForGems()
    {
        using var player = AtHub(AllCleared);
        player.Call("MysticMazeUI", "OnClickAdd", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Keep the Mystic Maze open 30 more minutes for 50 gems?", player.Show());
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        // 30 more minutes move the timer to 02:30:, and 50 gems leave 450 in both the gem label
        // and Cash.
        Assert.True(player.Shows("MysticMazeUI/m_labelT  02:30:"));
        Assert.True(player.Shows("MainInterface/m_pobjGemLabel  450"));
        Assert.Equal(450, Battle.Int(Mine(player).User["Cash"]));
        Assert.Equal(2, Battle.Int(Mine(player).State["mystic"]["restTime"]));
    }

    [Fact]
    public void NoTimeIsSoldOnceTheBuysAreUsedUp()
    {
        using var player = AtHub(account =>
        {
            AllCleared(account);
            // restTime exists only after AllCleared, so it is zeroed after that call.
            account.State["mystic"]["restTime"] = 0;
        });
        player.Call("MysticMazeUI", "OnClickAdd", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You cannot buy any more time today.", player.Show());
        Assert.DoesNotContain("maze.php/BuyTime", player.Server.Calls);
    }

    [Fact]
    public void TheHelpOpensOverTheHubAndATapClosesIt()
    {
        using var player = AtHub();
        player.Call("MysticMazeUI", "OnBtnHelp", null);
        Assert.Contains("MysticMazeUI/m_pobjHelpUI(Clone)", player.Show());
        player.Click("MysticMazeUI/m_pobjHelpUI(Clone)");
        Assert.DoesNotContain("MysticMazeUI/m_pobjHelpUI(Clone)", player.Show());
    }

    // Taps the guide's next dialogues as each shows; returns what each said.
    static List<string> Tap(Host.Player player, int count)
    {
        var said = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // The message names which dialogue failed to show.
            Assert.True(player.Shows("White_Dialog/m_objContent  "), "dialogue " + (i + 1));
            // Substring(27) skips "White_Dialog/m_objContent  ": 12 for the name, 1 for the slash,
            // 12 for m_objContent and 2 for the spaces.
            said.Add(player.Show().Split('\n').First(l => l.StartsWith("White_Dialog/m_objContent  ")).Substring(27));
            player.Click("White_Dialog");
        }
        return said;
    }
}
