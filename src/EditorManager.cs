/*
 * Builds and edits the editor's tile grid of 11 fixed columns by a variable number of rows of
 * EditTile objects under the tiles container, plus one LineTile per row that holds that row's 11
 * tiles. tileList is row-major from row 0, so tile i sits in column i % 11 and row i / 11, and row
 * r owns indices r*11 through r*11+10; every method relies on this order. height tracks the
 * current row count between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class EditorManager : MonoBehaviour
{
    
    [SerializeField]
    private GameObject editTilePrefab;

    [SerializeField]
    private GameObject lineTilePrefab;

    [SerializeField]
    private Transform tiles;

    public List<EditTile> tileList = new List<EditTile>();

    public List<LineTile> lineList = new List<LineTile>();

    private const int width = 11;

    private int height;

    /// <summary>
    /// The mouse wheel scrolls the tile container vertically at 10 units per second while the wheel
    /// turns.
    /// </summary>
    void Update()
    {

        if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
        {
            tiles.Translate(0, Time.deltaTime * 10.0f, 0);
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
        {
            tiles.Translate(0, -Time.deltaTime * 10.0f, 0);
        }
    }

    /// <summary>
    /// Removes any previous board, then builds a default one in which every tile is NORMAL with
    /// life 10.
    /// </summary>
    public void MakeBoard(Camera cam, int height)
    {
        this.RemoveBoard();

        this.height = height;

        EditTile tile = null;

        for(int i = 0; i < width * height; i++)
        {
            tile = GameObject.Instantiate(editTilePrefab).GetComponent<EditTile>();

            tile.gameObject.transform.parent = tiles;
            tile.gameObject.transform.localScale = Vector3.one * 0.7f;
            tile.gameObject.transform.localEulerAngles = Vector3.zero;
            
            var x = i % width;
            var y = i / width;

            // Columns are 0.4 apart starting at -1.7, so column 10 sits at 2.3, and rows rise by
            // 0.4 from 0; for example, i = 23 gives column 1, row 2, at (-1.3, 0.8).
            tile.gameObject.transform.localPosition = new Vector3(x*0.4f - 1.7f, y*0.4f, 0);

            tile.Init((int)TileType.NORMAL, 10);

            tileList.Add(tile);
        }

        LineTile lineTile = null;
        for(int i = 0; i < height; i++)
        {
            lineTile = GameObject.Instantiate(lineTilePrefab).GetComponent<LineTile>();
            lineTile.gameObject.transform.parent = tiles;
            lineTile.gameObject.transform.localScale = Vector3.one * 1.2f;
            lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

            lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * 0.4f, 0);
                                                          
            // Rows are built after all tiles exist, so GetRange can take each row's 11 tiles; this
            // Init also pushes life 10 to them.
            lineTile.Init(cam, 10, tileList.GetRange(i*width, width).ToArray());

            lineList.Add(lineTile);
        }
    }

    /// <summary>
    /// datas must hold at least 11 × height entries in the same row-major order, or datas[i]
    /// throws.
    /// </summary>
    public void MakeBoard(Camera cam, int height, List<TileData> datas)
    {
        this.RemoveBoard();

        this.height = height;

        EditTile tile = null;

        for (int i = 0; i < width * height; i++)
        {
            tile = GameObject.Instantiate(editTilePrefab).GetComponent<EditTile>();

            tile.gameObject.transform.parent = tiles;
            tile.gameObject.transform.localScale = Vector3.one * 0.7f;
            tile.gameObject.transform.localEulerAngles = Vector3.zero;

            var x = i % width;
            var y = i / width;

            tile.gameObject.transform.localPosition = new Vector3(x * 0.4f - 1.7f, y * 0.4f, 0);

            tile.Init(datas[i].type, datas[i].life);

            tileList.Add(tile);
        }

        LineTile lineTile = null;
        for (int i = 0; i < height; i++)
        {
            lineTile = GameObject.Instantiate(lineTilePrefab).GetComponent<LineTile>();
            lineTile.gameObject.transform.parent = tiles;
            lineTile.gameObject.transform.localScale = Vector3.one * 1.2f;
            lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

            lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * 0.4f, 0);

            // This Init pushes no life to the tiles, so each tile keeps the life it was given from
            // datas.
            lineTile.Init(cam, tileList.GetRange(i * width, width).ToArray());

            lineList.Add(lineTile);
        }
    }


    /// <summary>
    /// Adds or drops rows at the top; rows that remain keep their tiles and lives, and an equal
    /// height only reassigns the field.
    /// </summary>
    public void ChangeBoard(Camera cam, int height)
    {
        if(this.height > height)
        {
            int heightLength = this.height - height;
            // Shrinking from 11 to 9 rows: heightLength is 2, there are 121 tiles, and
            // lastKeptIndex is 120 - 22 = 98, so indices 120 down to 99 are destroyed and 99 tiles
            // are left; the rows drop from 11 to 9 the same way.
            int lastKeptIndex = (tileList.Count - 1) - width * heightLength;

            for(int i = (tileList.Count - 1); i > lastKeptIndex; i--)
            {
                GameObject.Destroy(tileList[i].gameObject);
                tileList.RemoveAt(i);
            }

            lastKeptIndex = (lineList.Count - 1) - heightLength;

            for(int i = (lineList.Count - 1); i > lastKeptIndex; i--)
            {
                GameObject.Destroy(lineList[i].gameObject);
                lineList.RemoveAt(i);
            }
        }
        else if(this.height < height)
        {
            int heightLength = height - this.height;

            // Growing from 9 to 11 rows gives 99 + 22 = 121, and the new tiles continue the
            // row-major indices, so index 99 lands at column 0, row 9.
            int newCount = (tileList.Count) + (heightLength * width);

            EditTile tile = null;
            for(int i = tileList.Count; i < newCount; i++)
            {
                tile = GameObject.Instantiate(editTilePrefab).GetComponent<EditTile>();

                tile.gameObject.transform.parent = tiles;
                tile.gameObject.transform.localScale = Vector3.one * 0.7f;
                tile.gameObject.transform.localEulerAngles = Vector3.zero;

                var x = i % width;
                var y = i / width;

                tile.gameObject.transform.localPosition = new Vector3(x * 0.4f - 1.7f, y * 0.4f, 0);

                tile.Init((int)TileType.NORMAL, 10);

                tileList.Add(tile);
            }

            // New rows are added only after their tiles exist, so GetRange(i * width, width) finds
            // 11 tiles for each.
            newCount = (lineList.Count) + heightLength;

            LineTile lineTile = null;
            for(int i = lineList.Count; i < newCount; i++)
            {
                lineTile = GameObject.Instantiate(lineTilePrefab).GetComponent<LineTile>();
                lineTile.gameObject.transform.parent = tiles;
                lineTile.gameObject.transform.localScale = Vector3.one * 1.2f;
                lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

                lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * 0.4f, 0);

                lineTile.Init(cam, tileList.GetRange(i * width, width).ToArray());

                lineList.Add(lineTile);
            }

        }

        this.height = height;
    }

    public void ChangeAllLife(int value)
    {
        for (int i = 0; i < lineList.Count; i++)
        {
            lineList[i].ChangeLife(value);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, but the lists are cleared at once, so the next
    /// build starts again from index 0.
    /// </summary>
    public void RemoveBoard()
    {
        for (int i = 0; i < tileList.Count; i++)
        {
            GameObject.Destroy(tileList[i].gameObject);
        }

        for(int i = 0; i < lineList.Count; i++)
        {
            GameObject.Destroy(lineList[i].gameObject);
            
        }

        tileList.Clear();
        lineList.Clear();
    }
}
