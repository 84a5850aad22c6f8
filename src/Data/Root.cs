using System.IO;
using UnityEngine;

namespace Data
{
/// <summary>
/// DataContainer&lt;Data.Root&gt;.Data. 만들 때 현재 데이터 세트의 레벨 파일
/// (Application.dataPath/Data/text/&lt;세트&gt;/levels/1.txt, 2.txt ...)을 번호 순으로 빈 번호까지 읽는다.
/// index는 n-1, key는 세트와 n으로 만든다.
/// </summary>
public class Root
{
    public PackData pack;
    public GameData gameData;

    public Root()
    {
        var postfix = DataContainer<Root>.GetPostfix();
        var folder = string.IsNullOrEmpty(postfix)
            ? Application.dataPath + "/Data/text/levels/"
            : Application.dataPath + "/Data/text/" + postfix + "/levels/";

        pack = new PackData();
        for (int n = 1; File.Exists(folder + n + ".txt"); n++)
        {
            var level = JsonUtility.FromJson<LevelData>(File.ReadAllText(folder + n + ".txt"));
            level.index = n - 1;
            level.key = string.Format("{0}_level_{1}", postfix, n);
            pack.levels.Add(level);
        }

        gameData = new GameData();
        gameData.key = string.Format("{0}_gameData", postfix);
    }
}
}
