/*
 * Exception subclass that only passes its message to the base Exception.
 */
using System;

class ServerNotWellConfiguredException : Exception
{
	public ServerNotWellConfiguredException(string sMessage)
		: base(sMessage)
	{
	}
}
