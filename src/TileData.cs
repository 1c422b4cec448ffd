/*
 * Holds the single and long tile sprites that Tile selects by the row's tile index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileData : MonoSingleton<TileData>
{
    public List<Sprite> listSingleTile;     // 1x1
    public List<Sprite> listLongTile;       // 1x2, 1x3
}
