namespace TimeManagerEngine
{
	/// <summary>
	/// One cell of a level's hex grid data: its row, column, type and tile code.
	/// </summary>
	[System.Serializable]
	public class LDGridCell
	{
		public int index_i;
		public int index_j;
		public int cell_type;
		public int cell_index;
	}
}
