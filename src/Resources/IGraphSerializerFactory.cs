namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Creates graph serializers, and packs and unpacks them as text.
    /// </summary>
    public interface IGraphSerializerFactory
    {
        IGraphSerializer CreateSerializer(string rootnodename);
        IGraphSerializer CreateSerializer(string rootnodename, string data);
        string PackBase64(IGraphSerializer dataNode);
        IGraphSerializer UnpackBase64(string data, string rootNode = "manifest");
    }
}
