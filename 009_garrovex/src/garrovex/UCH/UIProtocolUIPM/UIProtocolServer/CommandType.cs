/*
 * Enumerates the command kinds a protocol message can carry, with Unknown as zero.
 */
using System;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    public enum CommandType { Unknown = 0, Action, Event, Interface, Model, Style, Animation }
}
