/*
 * Wraps a Message built from a hashtable and gives typed access to its category and state; Read
 * also notifies the message manager.
 */
using UnityEngine;
using System.Collections;
using Solmevio.JSON;

using System.Collections.Generic;

public class MessageData
{
	private Message m_pMessage;
	private PlayerData m_pSenderData;

	public MessageData(Hashtable pData)
	{
		m_pMessage = new Message();
		FromHashtable(pData);
	}

	public Message GetData()
	{
		return m_pMessage;
	}

	public PlayerData GetSenderData()
	{
		return m_pSenderData;
	}

	public void FromHashtable(Hashtable pData)
	{
		// The sender entry is parsed into a Player and then removed from the caller's hashtable,
		// so the table passed in is changed and the message never sees that key.
		if(pData.ContainsKey("sender"))
		{
			Player pSender = new Player();
			pSender.FromHashtable((System.Collections.Hashtable)pData["sender"]);
			pData.Remove("sender");
		}
		
		m_pMessage.FromHashtable(pData);
	}

	public MESSAGE_CATEGORY GetCategory()
	{
		return (MESSAGE_CATEGORY)m_pMessage.category;
	}

	public MESSAGE_STATE GetState()
	{
		return (MESSAGE_STATE)m_pMessage.state;
	}

	public void Consume()
	{
		m_pMessage.state = (int)MESSAGE_STATE.CONSUMED;
	}

	public void Read()
	{
		m_pMessage.state = (int)MESSAGE_STATE.READ;
		// When no manager instance exists, this is skipped and only the local state changes.
		if(MessageDataManager.GetInstance() != null){
			MessageDataManager.GetInstance().ReadMessageData(this);
		}
	}

	public long GetId()
	{
		if(m_pMessage != null){
			return m_pMessage.id;
		}
		return -1;
	}

	public string GetSenderID()
	{
		if(m_pMessage != null){
			return m_pMessage.sender_id.ToString();
		}
		return "-1";
	}
}
