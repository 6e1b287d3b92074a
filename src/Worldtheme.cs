/// <summary>
/// Maps one worldtheme row onto three long columns: its own id plus theme_id and world_id. Each is
/// read with GetLong and stored as text.
/// </summary>
public class Worldtheme : RenrenorModelBase
{			
	
	public Worldtheme()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "worldtheme";        			
		m_vFields    = new string[]
		{"id", "theme_id", "world_id"};
	}
	
    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public long theme_id {
	get { return GetLong("theme_id"); }
	set { SetData("theme_id", value.ToString()); }
}
public long world_id {
	get { return GetLong("world_id"); }
	set { SetData("world_id", value.ToString()); }
}
	#endregion
}
