// Stand-in for the JsonFx reader bundled with the project: hands on to Newtonsoft.Json.
namespace Pathfinding.Serialization.JsonFx
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string value) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value); }
    }
}
