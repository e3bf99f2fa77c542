// The host's part that Unity's player would do, on the engine stand-in in stubs/: it registers the
// prefabs and builds the scenes that the game's scripts look up (no art: sprites stay blank), runs
// the frames, passes on the player's presses and prints the screen as text.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Runs the game from the console. Start builds the engine state, each input line goes through Do,
/// and Screen renders the active scene's visible UI; in the Game scene it also renders the board
/// from the level's blocks.
/// </summary>
public static class Host
{
    /// <summary>
    /// These are letters in rising priority for Board's merge of blocks that share a cell: a letter
    /// further right replaces one further left. For example, '$' drawn over '.' (index 3 over 2)
    /// stays '$'.
    /// </summary>
    const string Tiles = " #.$*@+";

    /// <summary>
    /// Prints the first screen, then for each input line prints Do's answer, if there is one, and
    /// then the new screen. Once the game asks to quit, it prints a notice instead of the screen
    /// and the loop ends. The loop also ends at end of input.
    /// </summary>
    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        while (!EnginePlayer.quitRequested && (line = Console.ReadLine()) != null)
        {
            string answer = Do(line.Trim());
            if (answer != null)
                Console.WriteLine(answer);
            Console.Write(EnginePlayer.quitRequested ? "the game quit\n" : Screen());
        }
    }

    // A fresh engine with the game's assets, the Main scene loaded and a second of frames run.
    public static void Start()
    {
        // Reset comes first so that a second Start begins with no objects, assets, scenes or saved
        // values left over from the first.
        EnginePlayer.Reset();
        EnginePlayer.AddPrefab("Prefab/GameManager", typeof(SIGameManager), typeof(SISoundmanager), typeof(SISceneLoader));
        EnginePlayer.AddPrefab("Prefab/Level", typeof(SIGenerateLevel));
        EnginePlayer.AddPrefab("Prefab/block", typeof(Image));
        EnginePlayer.AddPrefab("Prefab/player_block", typeof(Image), typeof(Animator));
        // Sprites taken from this atlas carry the name they were asked for. Board and Describe
        // read those names back.
        EnginePlayer.AddAsset("blocks", new SpriteAtlas());
        EnginePlayer.AddScene("Main", BuildMain);
        EnginePlayer.AddScene("Game", BuildGame);
        // LoadScene only queues Main. The scene is built at the end of the first of these 60
        // frames, and the later frames run its scripts' Start and Update.
        SceneManager.LoadScene("Main");
        EnginePlayer.RunFrames(60);
    }

    // A button's name or its path under Canvas clicks it, "esc" presses Escape; then a second passes.
    public static string Do(string input)
    {
        string answer = null;
        Button button = input == "esc" ? null : FindButton(GameObject.Find("Canvas").transform, "", input);
        // The key is only queued here. GetKeyDown sees it during the first of the frames run
        // below.
        if (input == "esc")
            EnginePlayer.PressKey(KeyCode.Escape);
        else if (button == null)
            answer = "no button " + input + " on the screen";
        else if (!button.interactable)
            answer = input + " is disabled";
        else
            button.onClick.Invoke();
        EnginePlayer.RunFrames(60);
        return answer;
    }

    /// <summary>
    /// Searches depth-first in child order and skips inactive objects with their whole subtrees. A
    /// button matches by its path under Canvas or by its bare name, and the first match wins. In
    /// Game, "home" reaches canvas/home because that button is added before Level_comp;
    /// "Level_comp/home" reaches the other one.
    /// </summary>
    static Button FindButton(Transform parent, string path, string input)
    {
        foreach (Transform child in parent)
        {
            string name = path + child.gameObject.name;
            Button button = child.gameObject.activeSelf ? child.GetComponent<Button>() : null;
            if (button != null && (name == input || child.gameObject.name == input))
                return button;
            button = child.gameObject.activeSelf ? FindButton(child, name + "/", input) : null;
            if (button != null)
                return button;
        }
        return null;
    }

    public static string Screen()
    {
        // The scene name comes from the last scene actually built. It is empty before the first
        // frame has run.
        StringBuilder screen = new StringBuilder("[" + SceneManager.GetActiveScene().name + "]\n");
        Describe(GameObject.Find("Canvas").transform, "", screen);
        return SceneManager.GetActiveScene().name == "Game" ? screen.Append(Board()).ToString() : screen.ToString();
    }

    /// <summary>
    /// Writes one line per active object that has a Text, Image or Button, for example: move "Step
    /// : 0". It still visits the children of objects without these, such as controller's buttons.
    /// The object holding SIGenerateLevel is skipped with its blocks, which Board draws.
    /// </summary>
    static void Describe(Transform parent, string path, StringBuilder screen)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf || child.GetComponent<SIGenerateLevel>() != null)
                continue;
            string name = path + child.gameObject.name;
            Text text = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            Button button = child.GetComponent<Button>();
            if (text != null || image != null || button != null)
                screen.AppendLine(name + (text != null ? " \"" + text.text + "\"" : "") + (image?.sprite != null ? " [" + image.sprite.name + "]" : "") + (button != null && !button.interactable ? " disabled" : ""));
            Describe(child, name + "/", screen);
        }
    }

    // The board in Sokoban letters, top row first, from the Level object's blocks.
    public static string Board()
    {
        SILevelManager level = SILevelManager.Instance;
        char[,] cells = new char[level.mWidth, level.mHeight];
        foreach (Transform block in GameObject.Find("Level(Clone)").transform)
        {
            // Cells are 64 units wide, and a block's centre sits 32 past the starting corner. A
            // block at mStartingX + 96 gives (96 - 32) / 64 = 1, which is column 1. Rounding puts
            // a block caught between cells into the nearer cell.
            int x = (int)MathF.Round((block.localPosition.x - level.mStartingX - 32) / 64);
            int y = (int)MathF.Round((block.localPosition.y - level.mStartingY - 32) / 64);
            if (x < 0 || y < 0 || x >= level.mWidth || y >= level.mHeight)
                continue;
            // Sprite names not listed here become '#'.
            char tile = block.GetComponent<Image>().sprite.name switch
            {
                "jungle_tileset_284" or "0" => ' ',
                "3" => '.',
                "2" => '$',
                "6" => '*',
                "4" => '@',
                _ => '#'
            };
            char old = cells[x, y];
            // A player and a goal on one cell become '+' in either order. Otherwise the
            // higher-priority letter wins. An untouched cell holds '\0', whose IndexOf is -1, so
            // any tile replaces it. '+' has the top index, so it is never replaced.
            cells[x, y] = tile == '@' && old == '.' || tile == '.' && old == '@' ? '+' : Tiles.IndexOf(tile) > Tiles.IndexOf(old) ? tile : old;
        }
        StringBuilder board = new StringBuilder();
        // Rows run from the highest y down, since y grows upward in localPosition.
        for (int y = level.mHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < level.mWidth; x++)
                board.Append(cells[x, y] == '\0' ? ' ' : cells[x, y]);
            board.Append('\n');
        }
        return board.ToString();
    }

    /// <summary>
    /// Any text, even "", adds a Text component. Empty placeholders therefore still appear on the
    /// screen as "".
    /// </summary>
    static Transform Add(Transform parent, string name, string text = null)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        if (text != null)
            child.AddComponent<Text>().text = text;
        return child.transform;
    }

    /// <summary>
    /// A null click, as the Level buttons get, leaves the button with no listener. Clicking it then
    /// does nothing unless a listener is added later. A sprite path that isn't registered gives a
    /// blank sprite named after its last segment, for example [world].
    /// </summary>
    static Transform AddButton(Transform parent, string name, Action click, string sprite = null)
    {
        Transform button = Add(parent, name);
        button.gameObject.AddComponent<Button>().onClick.AddListener(click);
        if (sprite != null)
            button.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>(sprite);
        return button;
    }

    static Transform AddCanvas(out GameObject camera)
    {
        camera = new GameObject("Main Camera");
        // The tag lets Camera.main find this object.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return new GameObject("Canvas").transform;
    }

    static void BuildMain()
    {
        Transform canvas = AddCanvas(out GameObject camera);
        // AddComponent runs Awake at once, before the menus below exist. Start runs only in the
        // next frame, once the whole scene is built.
        SIMainMenu menu = camera.AddComponent<SIMainMenu>();
        new GameObject("Ads").AddComponent<Ads>().ifTestAds = true;
        Add(canvas, "title").gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("art_work/title");
        Transform worlds = Add(Add(canvas, "world_menu"), "Container");
        for (int i = 1; i <= 5; i++)
        {
            // This is a copy per pass. Capturing i itself would make every button pass 6, the
            // value i has after the loop.
            int world = i;
            Add(AddButton(worlds, "w" + i, () => menu.WorldButtonPressed(world), "art_work/world"), "Text", "World " + i);
        }
        Transform levels = Add(canvas, "Level_menu");
        Add(levels, "world_text", "");
        for (int i = 1; i <= 10; i++)
        {
            // Ten level buttons, each with an empty tick image and an empty label.
            Transform level = AddButton(levels, "Level" + i, null);
            Add(level, "tick").gameObject.AddComponent<Image>();
            Add(level, "Text", "");
        }
        AddButton(levels, "back", menu.BackPressed);
        // Once hidden, the menu and its buttons are skipped by FindButton, Describe and
        // GameObject.Find.
        levels.gameObject.SetActive(false);
        Transform exit = Add(canvas, "exit_game", "Exit the game?");
        AddButton(exit, "exit", menu.ExitPressed);
        AddButton(exit, "no", menu.NoPressed);
        exit.gameObject.SetActive(false);
    }

    static void BuildGame()
    {
        Transform canvas = AddCanvas(out GameObject camera);
        SILevelManager game = camera.AddComponent<SILevelManager>();
        // Set after AddComponent, so the manager's Awake runs before mParticle is assigned; its
        // Start runs after.
        game.mParticle = camera.AddComponent<ParticleSystem>();
        Add(canvas, "level", "");
        Add(canvas, "move", "Step : 0");
        Add(canvas, "best_move", "");
        AddButton(canvas, "home", game.HomeBtnPressed);
        AddButton(canvas, "restart", game.RestartBtnPressed);
        AddButton(Add(canvas, "tutorial", "Push every egg onto a nest"), "ok", game.TutorialCompleted);
        Transform controller = Add(canvas, "controller");
        AddButton(controller, "left", game.LeftBtnPressed);
        AddButton(controller, "right", game.RightBtnPressed);
        AddButton(controller, "up", game.UpBtnPressed);
        AddButton(controller, "down", game.DownBtnPressed);
        AddButton(controller, "undo", game.UndoMove);
        // These move and best_move texts differ from the canvas ones only by their path, so Screen
        // lists them as Level_comp/move and Level_comp/best_move.
        Transform complete = Add(canvas, "Level_comp", "Level complete");
        Add(complete, "best_move", "");
        Add(complete, "move", "");
        AddButton(complete, "next", game.NextBtnPressed);
        AddButton(complete, "home", game.HomeBtnPressed);
        complete.gameObject.SetActive(false);
        Transform popup = Add(canvas, "undoMove_popuo", "Watch a video for one more undo?");
        AddButton(popup, "yes", game.PlayAdsBtnPressed);
        AddButton(popup, "no", game.NoPlayAdsBtnPressed);
        popup.gameObject.SetActive(false);
    }
}
