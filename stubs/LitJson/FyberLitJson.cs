// Stand-in for LitJson as bundled by the Fyber SDK (namespace FyberPlugin.LitJson): a thin wrapper
// handing on to the NuGet package LitJson (namespace LitJson).
namespace FyberPlugin.LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            return new JsonData(global::LitJson.JsonMapper.ToObject(json));
        }
    }

    public class JsonData
    {
        private readonly global::LitJson.JsonData data;

        internal JsonData(global::LitJson.JsonData data)
        {
            this.data = data;
        }

        public JsonData this[string prop_name]
        {
            get { return new JsonData(data[prop_name]); }
        }

        public override string ToString()
        {
            return data.ToString();
        }
    }
}
