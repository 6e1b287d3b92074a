/// <summary>
/// Maps one row of the question table, keyed by id, onto typed properties. id and theme_id are read
/// as longs, question, answer and tip as strings, and difficult and generic as ints. Every setter
/// converts its value to text before SetData.
/// </summary>
public class Question : RenrenorModelBase
{			
	
	public Question()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "question";        			
		m_vFields    = new string[]
		{"id", "theme_id", "question", "answer", "difficult", "tip", "generic"};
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
public string question {
	get { return GetString("question"); }
	set { SetData("question", value.ToString()); }
}
public string answer {
	get { return GetString("answer"); }
	set { SetData("answer", value.ToString()); }
}
public int difficult {
	get { return GetInt("difficult"); }
	set { SetData("difficult", value.ToString()); }
}
public string tip {
	get { return GetString("tip"); }
	set { SetData("tip", value.ToString()); }
}
public int generic {
	get { return GetInt("generic"); }
	set { SetData("generic", value.ToString()); }
}
	#endregion
}
