/// <summary>
/// Maps one row of the world table, keyed by id, onto typed properties. namelok, descriptionlok,
/// priority, difficult and special are read as ints, and id and collection_id as longs. Every
/// setter converts its value to a string before SetData.
/// </summary>
public class World : RenrenorModelBase
{			
	
	public World()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "world";        			
		m_vFields    = new string[]
		{"id", "namelok", "descriptionlok", "priority", "difficult", "collection_id", "special"};
	}
	
    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public int namelok {
	get { return GetInt("namelok"); }
	set { SetData("namelok", value.ToString()); }
}
public int descriptionlok {
	get { return GetInt("descriptionlok"); }
	set { SetData("descriptionlok", value.ToString()); }
}
public int priority {
	get { return GetInt("priority"); }
	set { SetData("priority", value.ToString()); }
}
public int difficult {
	get { return GetInt("difficult"); }
	set { SetData("difficult", value.ToString()); }
}
public long collection_id {
	get { return GetLong("collection_id"); }
	set { SetData("collection_id", value.ToString()); }
}
public int special {
	get { return GetInt("special"); }
	set { SetData("special", value.ToString()); }
}
	#endregion
}
