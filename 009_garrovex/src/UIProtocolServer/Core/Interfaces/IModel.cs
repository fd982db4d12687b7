using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace UIProtocolServer.Core.Interfaces
{
    /// <summary>
    /// Read access to one model, as the interface generator uses it.
    /// </summary>
    public interface IModel
    {
        string GetModelValue(string name);

        List<ModelItem> Values { get; }
    }
}
