// The command line's connection settings, which every scene gives its NetworkBase.
namespace Play
{
	public static class PlaySettings
	{
		public static NetworkBase.ConnectionType Connection = NetworkBase.ConnectionType.StandAlone;
		public static string Ip = "127.0.0.1";
		public static int Port = 25000;

		public static void Reset()
		{
			Connection = NetworkBase.ConnectionType.StandAlone;
			Ip = "127.0.0.1";
			Port = 25000;
		}
	}
}
