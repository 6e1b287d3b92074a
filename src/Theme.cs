/// <summary>
/// Maps one row of the theme table, keyed by id, onto a long id and the string columns name,
/// description and jsondata. Each setter writes its value as text through SetData.
/// </summary>
public class Theme : RenrenorModelBase
{			
	
	public Theme()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "theme";        			
		m_vFields    = new string[]
		{"id", "name", "description", "jsondata"};
	}
	
    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public string name {
	get { return GetString("name"); }
	set { SetData("name", value.ToString()); }
}
public string description {
	get { return GetString("description"); }
	set { SetData("description", value.ToString()); }
}
public string jsondata {
	get { return GetString("jsondata"); }
	set { SetData("jsondata", value.ToString()); }
}
	#endregion
}
