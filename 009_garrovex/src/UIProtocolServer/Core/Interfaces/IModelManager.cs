namespace UIProtocolServer.Core.Interfaces
{
    /// <summary>
    /// Model access that the interface generator needs from the server.
    /// </summary>
    public interface IModelManager
    {
        void UpdateModel(string modelId, string name, string value, string key);

        string ResolveKeyValue(string modelKey);

        string GetModelKey(string modelId, string name);
    }
}
