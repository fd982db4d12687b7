/*
 * Enumerations naming the kinds of model and where a model update came from; each starts at zero.
 */
using System;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

using garrovex.UCH.UIProtocolUIPM.Exceptions;

namespace garrovex.UCH.UIProtocolUIPM.ModelHandling
{
    public enum ModelType { Client = 0, Server, Urc, Context }
    public enum ModelUpdateOrigin { EventHandler = 0, Urc, Unknown }
}
