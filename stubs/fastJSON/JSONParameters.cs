// Stands in for fastJSON.JSONParameters (the options of the fastJSON serializer); the game only creates one.
namespace fastJSON
{
    /// <summary>
    /// Empty in this stub, whereas fastJSON's JSONParameters holds the serializer's options.
    /// </summary>
    public class JSONParameters
    {
    }
}
