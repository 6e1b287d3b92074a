/// <summary>
/// Reads rows of SQLite's built-in sqlite_master catalog, which lists each table, index, view and
/// trigger with its name, owning table, root page and creating SQL. Every column here, rootpage
/// included, is read back as a string.
/// </summary>
public class Sqlitemaster : RenrenorModelBase
{			
	
	public Sqlitemaster()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "sqlite_master";        			
		m_vFields    = new string[]
		{"type", "name", "tbl_name", "rootpage", "sql"};
	}
	
    #region Fields

    public string type {
	get { return GetString("type"); }
	set { SetData("type", value.ToString()); }
}
public string name {
	get { return GetString("name"); }
	set { SetData("name", value.ToString()); }
}
public string tbl_name {
	get { return GetString("tbl_name"); }
	set { SetData("tbl_name", value.ToString()); }
}
public string rootpage {
	get { return GetString("rootpage"); }
	set { SetData("rootpage", value.ToString()); }
}
public string sql {
	get { return GetString("sql"); }
	set { SetData("sql", value.ToString()); }
}
	#endregion
}
