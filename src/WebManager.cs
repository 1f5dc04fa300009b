using System.IO;
using System.Net.Sockets;
using System.Text;
using SimpleJson;

/// <summary>
/// The game server's client: each CMD goes as one JSON line {"cmd":…,"data":…} over TCP to
/// host:port, connecting when needed. Replies are for the game's scripts and are not read here.
/// </summary>
public class WebManager : Singleton<WebManager>
{
	public static string host = "127.0.0.1";
	public static int port = 9000;

	/// <summary>
	/// True from a lost connection until a new one is made.
	/// </summary>
	public bool reconnect = false;

	/// <summary>
	/// The game's message table (StaticData/messageJson).
	/// </summary>
	public JsonObject protocol = new JsonObject();

	private TcpClient client;
	private StreamWriter writer;

	public void InitProtocolByJson(string messageJson)
	{
		protocol = GameData.StrToJson(messageJson);
	}

	public void CMD(string cmd, JsonObject data)
	{
		JsonObject msg = new JsonObject();
		msg.TrySet("cmd", cmd);
		msg.TrySet("data", data);
		// A connection closed by the server is found before writing, so the line goes on a new one.
		if (client != null && client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
		{
			Close();
			reconnect = true;
		}
		if (writer == null && !Connect())
		{
			return;
		}
		try
		{
			writer.Write(msg.ToString() + "\n");
		}
		catch (IOException e)
		{
			GameData.LogError("WebManager: " + cmd + " not sent: " + e.Message);
			Close();
			reconnect = true;
		}
	}

	private bool Connect()
	{
		try
		{
			client = new TcpClient();
			client.Connect(host, port);
			writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
			writer.AutoFlush = true;
			reconnect = false;
			return true;
		}
		catch (SocketException e)
		{
			GameData.LogError("WebManager: no server at " + host + ":" + port + ": " + e.Message);
			Close();
			return false;
		}
	}

	private void Close()
	{
		if (client != null)
		{
			client.Close();
		}
		client = null;
		writer = null;
	}

	private void OnDestroy()
	{
		Close();
	}
}
