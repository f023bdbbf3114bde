namespace ObtaNo.IO
{
	/// <summary>
	/// The connection the UDP sockets report their bind and send failures to; it raises them as
	/// ServerError.
	/// </summary>
	public class UDPNetConnection : BroadcastNetConnection
	{
		public event ServerErrorEvent ServerError;

		public override void SocketFailed(BMSocketException e)
		{
			OnServerError(new ObtaNoSocketException(e.Message, e.exception));
		}

		protected void OnServerError(ObtaNoException exception)
		{
			if (ServerError != null)
			{
				ServerError(exception);
			}
		}

		public new void clearEvents()
		{
			base.clearEvents();
			ServerError = null;
		}
	}
}
