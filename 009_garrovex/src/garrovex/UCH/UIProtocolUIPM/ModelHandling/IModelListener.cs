/*
 * Contract for objects told about model changes. Id names the listener, and ModelUpdated receives
 * the changed key/value pairs, the kind of update and the model manager that sent them.
 */
using System;
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;

using garrovex.UCH.UIProtocolUIPM.Exceptions;
using garrovex.UCH.UIProtocolUIPM.Utils;

namespace garrovex.UCH.UIProtocolUIPM.ModelHandling
{
    public interface IModelListener
    {
        string Id { get; }

        #region ModelListening
        /// <summary>
        /// Receives model updates.
        /// </summary>
        /// <param name="updatedValues"></param>
        /// <param name="updateType"></param>
        /// <param name="modelManagerReference"></param>
        void ModelUpdated(List<KeyValuePair<String, String>> updatedValues, ModelUpdateType updateType, ModelManager modelManagerReference);
        #endregion
    }
}
