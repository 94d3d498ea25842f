/*
 * Sends one ICMP echo request to a host and returns true only when the reply status is Success.
 */
using System.Net.NetworkInformation;

namespace PELBETOR.Core.Modules
{
	public static class NetworkHelper
	{
		public static bool PingHost(string address)
		{
			var operationResult = false;
			Ping p = null;
			try
			{
				p = new Ping();
				PingReply reply = p.Send(address);
				operationResult = (reply.Status == IPStatus.Success);
			}
			catch (PingException)
			{
			}
			finally
			{
				// Calling Dispose() is mandatory !
				p?.Dispose();
			}
			// If Send throws a PingException, the result stays false.
			return operationResult;
		}
	}
}
