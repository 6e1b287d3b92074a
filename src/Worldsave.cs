/*
 * Keeps one worldsave row per player and world, holding stars, a date, a hash and a changed value.
 * LoadDefaultData seeds zero stars, changed as 1 and the current time. PrepareforInsert then
 * derives sid from the two ids.
 */
using System;

public class Worldsave : RenrenorModelBase
{				
	
	public Worldsave()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "worldsave";        			
		m_vFields    = new string[]
		{"id", "player_id", "world_id", "stars", "date", "hash", "changed", "sid"};
	}
	
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();
        stars = 0;
        changed = 1;
        sid = string.Empty;

        // DateTime.Now.ToString gives local time in the current culture's format, so the stored
        // text varies with regional settings.
        date = DateTime.Now.ToString();
    }

    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        // The empty string makes + a concatenation, not a sum, so player_id 12 and world_id 3 give
        // "123". This replaces the empty sid set by LoadDefaultData.
        sid = player_id + string.Empty + world_id;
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
public long world_id {
	get { return GetLong("world_id"); }
	set { SetData("world_id", value.ToString()); }
}
public int stars {
	get { return GetInt("stars"); }
	set { SetData("stars", value.ToString()); }
}
public string date {
	get { return GetString("date"); }
	set { SetData("date", value.ToString()); }
}
public string hash {
	get { return GetString("hash"); }
	set { SetData("hash", value.ToString()); }
}
public int changed {
	get { return GetInt("changed"); }
	set { SetData("changed", value.ToString()); }
}
public string sid {
	get { return GetString("sid"); }
	set { SetData("sid", value.ToString()); }
}
	#endregion
}
