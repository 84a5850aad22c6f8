/*
 * Runs a level editor page that keeps the level settings typed into input fields and asks
 * EditorManager to build, resize or rebuild the tile board. It saves and loads each level as JSON
 * in a numbered text file (1.txt, 2.txt, ...) under Application.dataPath/Data/text, with an extra
 * folder level when DataContainer has a postfix. Typed values reach the private fields only
 * through the EndEdit handlers, and Save writes those fields together with the live tile data.
 * Play reads the level back from disk and hands a copy to PlayPage, so only saved edits are
 * played. Update shows the average life of the counted blocks every frame.
 */
using UnityEngine;
using Alpha;
using UnityEngine.UI;
using System.IO;
using Data;


public class EditPage : APPageHandler
{
    [SerializeField]
    private EditorManager editorManager;

    [SerializeField]
    private InputField inputBallCount;
    [SerializeField]
    private InputField inputStar1;
    [SerializeField]
    private InputField inputStar2;
    [SerializeField]
    private InputField inputStar3;

    [SerializeField]
    private InputField inputHeight;

    [SerializeField]
    private TMPro.TextMeshProUGUI avgBlock;

    [SerializeField]
    private InputField level;

    [SerializeField]
    private InputField reward;

    /// <summary>
    /// The settings below are filled by the EndEdit handlers or by Load, and Save writes them out.
    /// </summary>
    private int rewardCount;

    private int ballCount;

    private int star1Score;

    private int star2Score;

    private int star3Score;

    [SerializeField]
    private int levelIndex = 1;

    /// <summary>
    /// Board row count; OnDidEnter restores the default of 11.
    /// </summary>
    private int height = 11;

    /// <summary>
    /// Static, so it is one value shared by every instance and readable without a reference to the
    /// page; it holds a TileType as int.
    /// </summary>
    public static int selectType = (int)TileType.NORMAL;

    /// <summary>
    /// Each frame recomputes the integer average life of blocks, skipping the seven listed special
    /// types; for example, counted lives 10, 10 and 5 give 25 / 3 = 8. With no tiles the label
    /// keeps its last text, and with only skipped tiles it shows 0.
    /// </summary>
    void Update()
    {
        if (editorManager.tileList.Count > 0)
        {
            var totalCount = 0;
            var totalLife = 0;

            for (int i = 0; i < editorManager.tileList.Count; i++)
            {
                if (editorManager.tileList[i].tileData.type == (int)TileType.WALL_LIFE)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.SPRING)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.MEETING)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.CHANGED)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.ONEWAY)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.NONE)
                    continue;

                if (editorManager.tileList[i].tileData.type == (int)TileType.BAN)
                    continue;

                totalCount += 1;
                totalLife += editorManager.tileList[i].tileData.life;
            }
            avgBlock.text = string.Format("{0}", totalCount > 0 ? totalLife / totalCount : 0);
        }
    }


    public override void OnWillEnter(object param)
    {

    }

    /// <summary>
    /// Resets only the backing fields to their defaults; the input field texts are left as they
    /// are.
    /// </summary>
    public override void OnDidEnter(object param)
    {
        ballCount = 0;
        star1Score = 0;
        star2Score = 0;
        star3Score = 0;

        height = 11;

        selectType = (int)TileType.NORMAL;

        rewardCount = 0;

    }

    /// <summary>
    /// Destroys the board's tiles and rows when the page is left.
    /// </summary>
    public override void OnWillLeave()
    {
        editorManager.RemoveBoard();
    }

    public override void OnDidLeave()
    {

    }


    /// <summary>
    /// Plays the level file for levelIndex, not the board on screen; nothing happens if that file
    /// is missing.
    /// </summary>
    public void OnClickPlay()
    {
        var levelData = LoadForPlay();

        if (levelData == null)
            return;

        // Builds a fresh LevelData for PlayPage, with a new TileData carrying only type and life
        // for each saved tile.
        Data.LevelData dataLevel = new Data.LevelData();
        dataLevel.ballCount = levelData.ballCount;
        dataLevel.height = levelData.height;
        dataLevel.index = levelData.index;
        dataLevel.key = levelData.key;
        dataLevel.reward = levelData.reward;
        dataLevel.star1 = levelData.star1;
        dataLevel.star2 = levelData.star2;
        dataLevel.star3 = levelData.star3;
        dataLevel.tiles = new System.Collections.Generic.List<Data.TileData>();
        for (int i = 0; i < levelData.tiles.Count; i++)
            dataLevel.tiles.Add(new Data.TileData(levelData.tiles[i].type, levelData.tiles[i].life));

        APPageManager.Change("PlayPage", dataLevel);
    }



    public void OnClickSave()
    {
        Save();
    }

    public void OnClickLoad()
    {
        Load();
    }

    /// <summary>
    /// Steps back one level, never below 1, shows the number and loads that level.
    /// </summary>
    public void OnClickPrevLevelLoad()
    {
        levelIndex--;

        if (levelIndex <= 0)
            levelIndex = 1;

        level.text = string.Format("{0}", levelIndex);

        Load();
    }

    /// <summary>
    /// Steps forward, capped at one below the first missing file number, which is the last saved
    /// level; with 1 to 3 saved, stepping from 3 stays at 3.
    /// </summary>
    public void OnClickNextLevelLoad()
    {
        levelIndex++;

        var nextLevelIndex = GetNextLevelIndex();

        if (levelIndex >= nextLevelIndex)
            levelIndex = nextLevelIndex - 1;

        level.text = string.Format("{0}", levelIndex);

        Load();
    }

    /// <summary>
    /// Points levelIndex at the first unused file number, so a later Save writes a new file, then
    /// builds a default board with the current height.
    /// </summary>
    public void OnClickMakeBoard()
    {
        levelIndex = GetNextLevelIndex();
        level.text = string.Format("{0}", levelIndex);

        editorManager.MakeBoard(PageCamera, height);
    }

    /// <summary>
    /// Each EndEdit handler stores the value only when it parses as an int; any other input leaves
    /// the old value.
    /// </summary>
    public void OnBallCountEndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            ballCount = result;
    }

    public void OnRewardEndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            rewardCount = result;
    }

    public void OnStar1EndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            star1Score = result;
    }

    public void OnStar2EndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            star2Score = result;
    }

    public void OnStar3EndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            star3Score = result;
    }

    /// <summary>
    /// The value is not stored here; it goes to every row, and each row pushes it to its tiles.
    /// </summary>
    public void OnLifeEndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            editorManager.ChangeAllLife(result);
    }

    public void OnHeightEndEdit(string value)
    {
        var result = 0;

        if (int.TryParse(value, out result))
            height = result;
    }

    /// <summary>
    /// The initial 1 is overwritten by TryParse, so levelIndex changes only on success and is not
    /// range-checked here.
    /// </summary>
    public void OnLevelEndEdit(string value)
    {
        var result = 1;

        if (int.TryParse(value, out result))
            levelIndex = result;
    }

    /// <summary>
    /// Resizes the board to the stored height while keeping the existing rows, so OnHeightEndEdit
    /// must have run first.
    /// </summary>
    public void OnChangeHeight()
    {
        editorManager.ChangeBoard(PageCamera, height);
    }

    /// <summary>
    /// The button's GameObject name must match a TileType member exactly, or Enum.Parse throws
    /// ArgumentException.
    /// </summary>
    public void OnClickObstacles(GameObject go)
    {
        selectType = (int)System.Enum.Parse(typeof(TileType), go.name);
    }

    /// <summary>
    /// Serializes the current tile data in board order, starting at row 0, together with the
    /// settings; File.WriteAllText replaces any existing file for levelIndex.
    /// </summary>
    void Save()
    {
        var dataList = new System.Collections.Generic.List<TileData>();

        for (int i = 0; i < editorManager.tileList.Count; i++)
            dataList.Add(editorManager.tileList[i].tileData);

        var json = JsonUtility.ToJson(new LevelData() {
            tiles= dataList,
            height = height,
            ballCount = ballCount,
            star1 = star1Score,
            star2 = star2Score,
            star3 = star3Score,
            reward = rewardCount
        });

        var path = GetFilePath();
        string filePath = string.Format("{0}/{1}.txt", path, levelIndex);
        File.WriteAllText(filePath, json);

    }

    /// <summary>
    /// Uses the same folder as GetFilePath plus levelIndex; a missing file returns without touching
    /// the board or the fields.
    /// </summary>
    void Load()
    {
        string path = null;
 
        if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
            path = UnityEngine.Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
        else
            path = UnityEngine.Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";

        

        if (File.Exists(path) == false)
        {
            return;
        }

        using (StreamReader sr = new StreamReader(path))
        {
            var json = sr.ReadToEnd();

            var levelData = JsonUtility.FromJson<LevelData>(json);

            // Copies the file's values into the fields and mirrors them into the inputs, then
            // rebuilds the board from the file's tiles, which must hold at least 11 × height
            // entries.
            height = levelData.height;
            ballCount = levelData.ballCount;

            star1Score = levelData.star1;
            star2Score = levelData.star2;
            star3Score = levelData.star3;

            rewardCount = levelData.reward;

            inputBallCount.text = string.Format("{0}", ballCount);
            inputStar1.text = string.Format("{0}", star1Score);
            inputStar2.text = string.Format("{0}", star2Score);
            inputStar3.text = string.Format("{0}", star3Score);
            inputHeight.text = string.Format("{0}", height);

            reward.text = string.Format("{0}", rewardCount);

            editorManager.MakeBoard(PageCamera, height, levelData.tiles);
        }
    }

    /// <summary>
    /// Follows the same path rules as Load, but returns null when the file is missing.
    /// </summary>
    LevelData LoadForPlay()
    {
        string path = null;

        if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
            path = UnityEngine.Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
        else
            path = UnityEngine.Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";

        if (File.Exists(path) == false)
        {
            return null;
        }

        using (StreamReader sr = new StreamReader(path))
        {
            var json = sr.ReadToEnd();

            return JsonUtility.FromJson<LevelData>(json);
        }
    }

    /// <summary>
    /// This is the folder Save writes to, and it is the same folder Load and LoadForPlay read from.
    /// </summary>
    static string GetFilePath()
    {
        string path = null;

        if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
            path = UnityEngine.Application.dataPath + "/Data/text/levels";
        else
            path = UnityEngine.Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels";

        return path;
    }

    /// <summary>
    /// Probes 1.txt, 2.txt and so on, and returns the first number with no file: with files 1 to 3
    /// present it returns 4, with none it returns 1. A gap stops the scan, so with files 1, 2 and 4
    /// it returns 3.
    /// </summary>
    static int GetNextLevelIndex()
    {
        int levelIndex = 1;
        string path = null;

        if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
            path = UnityEngine.Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
        else
            path = UnityEngine.Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";

        while (File.Exists(path))
        {
            levelIndex++;

            if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
                path = UnityEngine.Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
            else
                path = UnityEngine.Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";
        }

        return levelIndex;
    }
}
