// Stand-in for the MiniJSONV copy of MiniJSON that NativeController imports: the same Json.Deserialize, handed on
// to MiniJSON.Json.
namespace MiniJSONV
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return MiniJSON.Json.Deserialize(json);
		}
	}
}
