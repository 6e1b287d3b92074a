/*
 * Holds one player row as typed properties over the base class's keyed store, and can export part
 * of it as a string dictionary. The constructor names the table, the primary key and the column
 * list. LoadDefaultData seeds starting values for a new player, and ToDictonaryAlternative reads a
 * subset of properties back out. Getters convert on read through GetLong, GetInt or GetString, and
 * every setter writes a string through SetData, so each column is stored as text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The debugger shows each player by its id, name and vip values, so rows can be told apart while
/// stepping.
/// </summary>
[DebuggerDisplay("Id = {id}, Name = {name}, Vip = {vip}")]
public class Player : RenrenorModelBase
{
	
	public Player()
	{
		m_sPrimaryKey  = "id";
		m_sTableName	= "player";        			
		// The property names below use these column keys as literal strings, so a renamed or added
		// column needs a matching property with an identical key.
		m_vFields    = new string[]
		{"id", "sku_id", "name", "last_login", "level", "title", "location", "coins", "energy", "last_refill", "vip", "json", "login_type", "image_url", "fb_id", "stats_json", "current_world", "hash", "uid", "device_uid", "device_model", "device_os", "install_version", "current_version", "first_login", "language", "synched", "trialtimespan", "save_version", "last_reward", "kiwi_id", "subscription_expiredate", "platform", "last_logout", "current_mission", "xp", "tuto_json"};
	}

    public override void LoadDefaultData()
    {
        // The base defaults run first, so the five assignments after them are the last writes for
        // their keys. A new player starts on world 1, mission 1 and level 1, with an empty image
        // URL.
        base.LoadDefaultData();

        sku_id = 1;
        level = 1;
        image_url = string.Empty;
        current_mission = 1;
        current_world = 1;
    }

    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
    }

    public Dictionary<string, string> ToDictonaryAlternative()
    {
        // Collects 21 of the columns and leaves out others such as name, login_type, uid, the
        // device columns, language and platform. Each key is added once, so no Add call meets a
        // duplicate key.
        Dictionary<string, string> data = new Dictionary<string, string>();

        // String properties are also passed through ToString here, which throws
        // NullReferenceException if their getter yields null.
        data.Add("id", id.ToString());
        data.Add("last_refill", last_refill.ToString());
        data.Add("last_reward", last_reward.ToString());
        data.Add("last_logout", last_logout.ToString());
        data.Add("coins", coins.ToString());
        data.Add("vip", vip.ToString());
        data.Add("energy", energy.ToString());
        data.Add("current_world", current_world.ToString());
        data.Add("stats_json", stats_json.ToString());
        data.Add("synched", synched.ToString());
        data.Add("trialtimespan", trialtimespan.ToString());
        data.Add("kiwi_id", kiwi_id.ToString());
        data.Add("fb_id", fb_id.ToString());
        data.Add("subscription_expiredate", subscription_expiredate.ToString());
        data.Add("current_mission", current_mission.ToString());
        data.Add("xp", xp.ToString());
        data.Add("level", level.ToString());
        data.Add("title", title.ToString());
        data.Add("sku_id", sku_id.ToString());
        data.Add("json", json.ToString());
		data.Add("tuto_json", tuto_json.ToString());

        return data;
    }


    #region Fields

    public long id {
	get { return GetLong("id"); }
	set { SetData("id", value.ToString()); }
}
public long sku_id {
	get { return GetLong("sku_id"); }
	set { SetData("sku_id", value.ToString()); }
}
/// <summary>
/// Like the other string setters, this calls ToString on the incoming value, so assigning null
/// throws NullReferenceException before SetData runs.
/// </summary>
public string name {
	get { return GetString("name"); }
	set { SetData("name", value.ToString()); }
}
public string last_login {
	get { return GetString("last_login"); }
	set { SetData("last_login", value.ToString()); }
}
public int level {
	get { return GetInt("level"); }
	set { SetData("level", value.ToString()); }
}
public string title {
	get { return GetString("title"); }
	set { SetData("title", value.ToString()); }
}
public string location {
	get { return GetString("location"); }
	set { SetData("location", value.ToString()); }
}
public int coins {
	get { return GetInt("coins"); }
	set { SetData("coins", value.ToString()); }
}
public int energy {
	get { return GetInt("energy"); }
	set { SetData("energy", value.ToString()); }
}
public string last_refill {
	get { return GetString("last_refill"); }
	set { SetData("last_refill", value.ToString()); }
}
public int vip {
	get { return GetInt("vip"); }
	set { SetData("vip", value.ToString()); }
}
public string json {
	get { return GetString("json"); }
	set { SetData("json", value.ToString()); }
}
public string login_type {
	get { return GetString("login_type"); }
	set { SetData("login_type", value.ToString()); }
}
public string image_url {
	get { return GetString("image_url"); }
	set { SetData("image_url", value.ToString()); }
}
/// <summary>
/// Unlike the other setters, this one hands the value to SetData as is, without ToString, so a null
/// assignment reaches SetData instead of failing here.
/// </summary>
public string fb_id {
	get { return GetString("fb_id"); }
	set { SetData("fb_id", value); }
}
public string stats_json {
	get { return GetString("stats_json"); }
	set { SetData("stats_json", value.ToString()); }
}
/// <summary>
/// current_world and current_mission are read back as long, while level, coins, energy and xp are
/// int. The getter used decides each column's type.
/// </summary>
public long current_world {
	get { return GetLong("current_world"); }
	set { SetData("current_world", value.ToString()); }
}
public string hash {
	get { return GetString("hash"); }
	set { SetData("hash", value.ToString()); }
}
public string uid {
	get { return GetString("uid"); }
	set { SetData("uid", value.ToString()); }
}
public string device_uid {
	get { return GetString("device_uid"); }
	set { SetData("device_uid", value.ToString()); }
}
public string device_model {
	get { return GetString("device_model"); }
	set { SetData("device_model", value.ToString()); }
}
public string device_os {
	get { return GetString("device_os"); }
	set { SetData("device_os", value.ToString()); }
}
public string install_version {
	get { return GetString("install_version"); }
	set { SetData("install_version", value.ToString()); }
}
public string current_version {
	get { return GetString("current_version"); }
	set { SetData("current_version", value.ToString()); }
}
public string first_login {
	get { return GetString("first_login"); }
	set { SetData("first_login", value.ToString()); }
}
public string language {
	get { return GetString("language"); }
	set { SetData("language", value.ToString()); }
}
public int synched {
	get { return GetInt("synched"); }
	set { SetData("synched", value.ToString()); }
}
public long trialtimespan {
	get { return GetLong("trialtimespan"); }
	set { SetData("trialtimespan", value.ToString()); }
}
public int save_version {
	get { return GetInt("save_version"); }
	set { SetData("save_version", value.ToString()); }
}
public string last_reward {
	get { return GetString("last_reward"); }
	set { SetData("last_reward", value.ToString()); }
}
public string kiwi_id {
	get { return GetString("kiwi_id"); }
	set { SetData("kiwi_id", value.ToString()); }
}
public string subscription_expiredate {
	get { return GetString("subscription_expiredate"); }
	set { SetData("subscription_expiredate", value.ToString()); }
}
public string platform {
	get { return GetString("platform"); }
	set { SetData("platform", value.ToString()); }
}
public string last_logout {
	get { return GetString("last_logout"); }
	set { SetData("last_logout", value.ToString()); }
}
public long current_mission {
	get { return GetLong("current_mission"); }
	set { SetData("current_mission", value.ToString()); }
}
public int xp {
	get { return GetInt("xp"); }
	set { SetData("xp", value.ToString()); }
}
public string tuto_json {
	get { return GetString("tuto_json"); }
	set  { SetData("tuto_json", value.ToString()); }
}
	#endregion
}
