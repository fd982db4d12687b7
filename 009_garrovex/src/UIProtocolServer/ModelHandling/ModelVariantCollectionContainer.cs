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
            // When this container holds the default variant class, its first model is the answer.
            if (_class == "public.model.variant.default")
            {

                if (_models.Count > 0)
                {
                    return _models[0];
                }
            }


            Model mode2 = _modelManagerReference.GetModel("public.model.variant.default");
            // Compares with == against a newly built object, so it matches only if ModelVariant
            // overloads equality. The null check that follows can never be false.
            ModelVariant modelVariant2 = new ModelVariant(mode2);
            //---------------================----[Variant Dictionary]----================---------------//
            if (modelVariant2 != null)
            {
                
                foreach (Model model in _models)
                {
                    if (model.Variant != null)
                    {
                        if (model.Variant == modelVariant2)
                            return model;
                    }
                }
                
            }

            //---------------================----[Fallback]-----================------------------------//
            if (_models.Count > 0)
            {
                return _models[0];
            }


            return null;
        }
    }
}
