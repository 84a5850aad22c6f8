/*
 * Acts as a row handle in the level editor: an input field on a world-space canvas whose number
 * sets the life of every EditTile in its row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineTile : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private InputField inputField;

    private EditTile[] editTiles;

    private int life;

    public void Init(Camera cam, int life, EditTile[] editTiles)
    {
        this.life = life;
        inputField.text = string.Format("{0}", life);

        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = cam;

        this.editTiles = editTiles;

        ChangeLinkTiles(life);
        

    }

    /// <summary>
    /// Leaves the tiles' lives untouched, so a loaded board keeps its per-tile values while the
    /// field shows 10.
    /// </summary>
    public void Init(Camera cam, EditTile[] editTiles)
    {
        this.life = 10;
        inputField.text = string.Format("{0}", life);

        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = cam;

        this.editTiles = editTiles;

    }


    public void ChangeLife(int value)
    {
        this.life = value;
        inputField.text = string.Format("{0}", value);

        ChangeLinkTiles(value);
    }

    public void OnChanged(string value)
    {
    }

    /// <summary>
    /// A valid typed int goes straight to the row's tiles; the life field is not updated.
    /// </summary>
    public void OnEndEdit(string value)
    {
        int result = 0;

        if(int.TryParse(value, out result))
            ChangeLinkTiles(result);
    }

    private void ChangeLinkTiles(int value)
    {
        for(int i = 0; i < editTiles.Length; i++)
        {
            editTiles[i].ChangeLife(value);
        }
    }
}
