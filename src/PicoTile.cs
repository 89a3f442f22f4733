/*
 * Tile asset that draws its assigned sprite untinted and untransformed at every cell, with the
 * chosen collider type; pSpriteID and pFlags are only stored.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[System.Serializable]
[CreateAssetMenu(fileName="New PicoTile", menuName="Picotiles/Tile", order=1)]
public class PicoTile : TileBase{
	
	public Sprite sprite;
	
	public int pSpriteID;
	public bool[] pFlags = new bool[8];
	
	public Tile.ColliderType colliderType = Tile.ColliderType.Grid;
	
	public override void GetTileData(Vector3Int location,ITilemap tileMap,ref TileData tileData){
		
		tileData.transform = Matrix4x4.identity;
		tileData.color = Color.white;
		tileData.sprite = sprite;
		tileData.colliderType = colliderType;
	}
	
}
