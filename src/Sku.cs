/// <summary>
/// Maps one row of the sku table, keyed by id, onto a long id and the string columns name, package
/// and description, each stored as text through SetData.
/// </summary>
public class Sku : RenrenorModelBase
{			
	
	public Sku()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "sku";        			
		m_vFields    = new string[]
		{"id", "name", "package", "description"};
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
public string package {
	get { return GetString("package"); }
	set { SetData("package", value.ToString()); }
}
public string description {
	get { return GetString("description"); }
	set { SetData("description", value.ToString()); }
}
	#endregion
}
