/// <summary>
/// Maps one row of the sprank table onto an int score plus long id, player_id and mission_id. Each
/// is read by its typed getter and stored as text through SetData.
/// </summary>
public class Sprank : RenrenorModelBase
{			
	
	public Sprank()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "sprank";        			
		m_vFields    = new string[]
		{"id", "score", "player_id", "mission_id"};
	}
	
    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public int score {
	get { return GetInt("score"); }
	set { SetData("score", value.ToString()); }
}
public long player_id {
	get { return GetLong("player_id"); }
	set { SetData("player_id", value.ToString()); }
}
public long mission_id {
	get { return GetLong("mission_id"); }
	set { SetData("mission_id", value.ToString()); }
}
	#endregion
}
