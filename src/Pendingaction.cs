/// <summary>
/// Maps one pendingaction row, keyed by id, onto typed properties: long id and player_id, plus
/// string category, raw and sid. Getters convert through the base class's typed accessors, and
/// setters store text via SetData.
/// </summary>
public class Pendingaction : RenrenorModelBase
{			
	
	public Pendingaction()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "pendingaction";        			
		m_vFields    = new string[]
		{"id", "player_id", "category", "raw", "sid"};
	}
	
    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public long player_id {
	get { return GetLong("player_id"); }
	set { SetData("player_id", value.ToString()); }
}
public string category {
	get { return GetString("category"); }
	set { SetData("category", value.ToString()); }
}
public string raw {
	get { return GetString("raw"); }
	set { SetData("raw", value.ToString()); }
}
public string sid {
	get { return GetString("sid"); }
	set { SetData("sid", value.ToString()); }
}
	#endregion
}
