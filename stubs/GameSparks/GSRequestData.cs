// Stands in for GameSparks.Core.GSRequestData of the GameSparks Unity SDK: the writable JSON-shaped data of a request.
namespace GameSparks.Core
{
    public class GSRequestData : GSData
    {
        public GSRequestData Add(string key, object value)
        {
            data[key] = value;
            return this;
        }

        public GSRequestData AddString(string key, string value)
        {
            return Add(key, value);
        }

        public GSRequestData AddObject(string key, GSData value)
        {
            return Add(key, value != null ? value.BaseData : null);
        }
    }
}
