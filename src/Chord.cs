using System.Collections.Generic;

public class Chord
{
	public List<Note> Notes { get; private set; }
	public int SizeOfTile { get; private set; }
	public int Row { get; private set; }

	/// <summary>
	/// Row is the column (0-3) the tile stands in; SizeOfTile its length in rows.
	/// </summary>
	public void SetData(List<Note> notes, int sizeOfTile, int row)
	{
		Notes = notes;
		SizeOfTile = sizeOfTile;
		Row = row;
	}
}
