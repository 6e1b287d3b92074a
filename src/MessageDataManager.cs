/*
 * Caches message data from the web service and, apart from that cache, tracks the message ids read
 * on this device, so an unread count can be taken. RequestList does nothing while a request is
 * pending or the game is offline. OnCallRequestEnergyMessagesResponse clears the pending flag and
 * appends each entry of the response's "result" array to the list, and IsDone reports when the
 * flag is clear. Clear drops the cached messages but keeps the read ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Web;

public class MessageDataManager : Solmevio.Patterns.SingletonClass<MessageDataManager>
{
	protected List<MessageData> m_lMessageData;
	protected bool m_bIsRequesting;
	
	protected readonly List<long> m_lReadMessage = new List<long>();
	
	public MessageDataManager()
	{
		
	}
	
	public void RequestList( bool bForce=false)
	{
		if( m_bIsRequesting )
		{
			return;
		}
		
		if( !GameManager.GetInstance().IsOnline() )
		{
			return;
		}
		
		if( bForce == true )
		{
			Clear();
		}
		
		// A forced call clears the list first, so a new empty list is made and the pending flag
		// set; without force an existing list is kept and nothing is marked pending.
		if( m_lMessageData == null )
		{
			m_lMessageData = new List<MessageData>();
			
			m_bIsRequesting = true;
		}
	}
	
	protected void OnCallRequestEnergyMessagesResponse( RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse )
	{
		m_bIsRequesting = false;
		
		if( pResponse.Passed() )
		{
			Solmevio.JSON.JsonObjectHelper pMessageRequestResponse = GameWebService.GetJsonObjectResponse( pResponse );
			
			System.Collections.ArrayList pMessageDataArray = pMessageRequestResponse.ToArray( "result" );
			
			if( pMessageDataArray != null )
			{
				for( int x=0 ; x<pMessageDataArray.Count ; x++ )
				{
					MessageData pMessageData = new MessageData( (System.Collections.Hashtable)pMessageDataArray[x] );
					
					m_lMessageData.Add( pMessageData );
				}
			}
		}
	}
	
	/// <summary>
	/// Counts messages in MESSAGE_STATE.None that have not been read locally. Gives 0 when no list is
	/// cached.
	/// </summary>
	public int GetNotificationCount()
	{
		int iCount = 0;
		
		if( m_lMessageData != null )
		{
			for( int x=0 ; x<m_lMessageData.Count ; x++ )
			{
				MessageData pMessageData = m_lMessageData[x];
				
				if( pMessageData.GetState() == MESSAGE_STATE.None &&
				   !m_lReadMessage.Contains( pMessageData.GetId() ) )
				{
					iCount++;
				}
			}
		}
		
		return iCount;
	}
	
	public void ReadMessageData( MessageData pMessageData )
	{
		if( pMessageData != null && !m_lReadMessage.Contains( pMessageData.GetId() ) )
		{
			m_lReadMessage.Add( pMessageData.GetId() );
		}
	}
	
	public void Clear()
	{
		m_lMessageData = null;
	}
	
	public List<MessageData> GetMessageDataList()
	{
		return m_lMessageData;
	}
	
	public bool IsDone()
	{
		return !m_bIsRequesting;
	}
}
