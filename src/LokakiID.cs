/*
 * Attribute that tags code elements with a single integer identifier held in m_iId.
 */
using System;

public class LokakiID : Attribute
{
	public int m_iId;

	public LokakiID(int id)
    {
		m_iId = id;
	}
}
