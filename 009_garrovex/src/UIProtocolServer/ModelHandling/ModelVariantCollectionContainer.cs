/*
 * Groups models that share one class string and picks which of them serves as the default variant.
 * GetModelForDefaultVariant asks the ModelManager given at construction for the model of class
 * "public.model.variant.default", wraps it in a ModelVariant and looks for a held model whose
 * Variant equals it, falling back to the first held model.
 */
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace UIProtocolServer.ModelHandling
{
    internal class ModelVariantCollectionContainer
    {
        private List<Model> _models;
        private readonly string _class;
        private readonly ModelManager _modelManagerReference;

        public ModelVariantCollectionContainer(string @class, ModelManager modelManagerReference)
        {
            _class = @class;
            _modelManagerReference = modelManagerReference;
            _models = new List<Model>();
        }

        public string Class
        {
            get { return _class; }
        }

        public List<Model> Models
        {
            get { return _models; }
            set { _models = value; }
        }

        /// <summary>
        /// Gets the model for default variant.
        /// </summary>
        /// <returns></returns>
        public Model GetModelForDefaultVariant()
        {
            // When this container holds the default-variant class itself, its first model is the
            // answer without any lookup; if it is empty, the search below still runs.
            if (_class == "public.model.variant.default")
            {

                if (_models.Count > 0)
                {
                    return _models[0];
                }
            }


            // Fetched from the manager on every call, not kept in a field.
            Model defaultVariantModel = _modelManagerReference.GetModel("public.model.variant.default");
            ModelVariant defaultVariant = new ModelVariant(defaultVariantModel);
            //---------------================----[Variant Dictionary]----================---------------//
            if (defaultVariant != null)
            {
                
                foreach (Model model in _models)
                {
                    // Models without a variant are skipped; the rest are compared with ==, so the
                    // match follows however the variant type compares.
                    if (model.Variant != null)
                    {
                        if (model.Variant == defaultVariant)
                            return model;
                    }
                }
                
            }

            //---------------================----[Fallback]-----================------------------------//
            if (_models.Count > 0)
            {
                // No model matched, so the first one in list order stands in; the order of Models
                // decides the fallback.
                return _models[0];
            }


            // Only an empty list yields null; callers must check for it.
            return null;
        }
    }
}
