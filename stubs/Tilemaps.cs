// Stand-in for the engine's tile maps (namespace UnityEngine.Tilemaps): tiles kept by cell, and
// the sprite each one gives when its GetTileData is asked, as the engine does to draw it.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
	public abstract class TileBase : ScriptableObject
	{
		public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
	}

	public class Tile : TileBase
	{
		public enum ColliderType { None, Sprite, Grid }
	}

	public class ITilemap { }

	public struct TileData
	{
		public Matrix4x4 transform;
		public Color color;
		public Sprite sprite;
		public Tile.ColliderType colliderType;
	}

	public class Tilemap : Component
	{
		readonly Dictionary<Vector3Int, (TileBase tile, Sprite sprite)> cells = new Dictionary<Vector3Int, (TileBase, Sprite)>();

		public void SetTile(Vector3Int position, TileBase tile)
		{
			if (tile == null)
			{
				cells.Remove(position);
				return;
			}
			var data = new TileData();
			tile.GetTileData(position, new ITilemap(), ref data);
			cells[position] = (tile, data.sprite);
		}

		public T GetTile<T>(Vector3Int position) where T : TileBase => cells.TryGetValue(position, out var cell) ? cell.tile as T : null;
		public Sprite GetSprite(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.sprite : null;
	}
}
