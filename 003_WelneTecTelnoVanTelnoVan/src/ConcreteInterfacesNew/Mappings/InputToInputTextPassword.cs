/*
 * Specialises the text input mapping for password fields, reusing its protected fields, Layout and
 * AppendConcreteContent. CheckAndInit builds the same three kinds of element but uses a password
 * input element. It adds them as label, input, warning, so content is emitted in that order.
 * Outside target resolution, it accepts only widgets whose "isPassword" restriction is exactly
 * "true" and that have no options.
 */
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using System;
using System.Collections.Generic;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
 {
	class InputToInputTextPassword:InputToInputText, IMapping
	 {		
		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public override bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is InputAbstractWidget))
				return false;

			_abstractElement = abstractElement;
			_context = context;
			_mappedElements = new List<IConcreteElement>();

			_labelText = new UIPText();
			_mappedElements.Add(_labelText);
			_labelText.AssignAbstractElement(abstractElement);

			// Stored in the base field, so the inherited Layout sizes the password element exactly
			// as it sizes a plain text input.
			_concreteInputText = new UIPInputTextPassword();
			_mappedElements.Add(_concreteInputText);
			_concreteInputText.AssignAbstractElement(abstractElement);

			String textValue = "warning";
			String textKey = null;

			if (_abstractElement.Label.Properties.ContainsKey("validation"))
			 {
				Property warningTextProperty = (Property)_abstractElement.Label.Properties["validation"];
				textValue = warningTextProperty.Value;
				textKey = warningTextProperty.Key;
			 }

			_warningText = new UIPText(new Property("text", textKey, textValue));

			Property warningProperty = (Property)_abstractElement.Properties["validation.notify"];
			if (warningProperty != null)
			 {
				_warningText.Properties.Add("visible", new Property("visible",
					 warningProperty.Key,
					 warningProperty.Value));
			 }

			_mappedElements.Add(_warningText);
			_warningText.AssignAbstractElement(abstractElement);

			// Target resolution happens before the password and option tests, so those tests do
			// not apply to targeted widgets.
			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.text.password");
			 }

			// A missing "isPassword" restriction, or any value other than "true" (including
			// "True"), rejects the mapping; the comparison is ordinal.
			if (abstractElement.Restrictions.ContainsKey("isPassword"))
			 {
				if (((Property)abstractElement.Restrictions["isPassword"]).Value != "true") return false;
			 }
			else return false;

			//checks for options, can only handle no options bxecomes of naming conventions
			if (_abstractElement.Restrictions.ContainsKey("option.0"))
				return false;

			if (SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
				return true;

			return false;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.Interfaces.IConcreteElement.EstimatedEffort"/>
		public new double EstimatedEffort
		 {
			get
			 {
				// Hides the base property with new, so a reader typed as InputToInputText gets 4
				// while one typed as this class gets 3. Both report 30 when options exist.
				if (_abstractElement.Restrictions.ContainsKey("option.0")) return 30;
				else return 3;
			 }
		 }
	 }
 }
