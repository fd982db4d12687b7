/*
 * Shared string constants: abstract element class names, label property keys, a behavior key,
 * client class names, the XML node name for restrictions, and keys inside restriction tables.
 */
namespace WelneTec.TelnoVan.TelnoVan.Support
{
	public static class TelnoVanConsts
	{
		#region abstract element names
		public const string AbstractElementNameTrigger = "public.trigger";
		public const string AbstractElementNameInput = "public.input";
		public const string AbstractElementNameInputText = "public.input.text";
		public const string AbstractElementNameInputTextEmail = "public.input.text.email";
		public const string AbstractElementNameDisplay = "public.display";
		public const string AbstractElementNameDisplayInteger = "public.display.integer";
		public const string AbstractElementNameDisplayOrder = "public.display.order";
		public const string AbstractElementNameDisplayVisualisation = "public.display.visualisation";
		#endregion

		/// <summary>
		/// Keys that AbstractLabel picks out of a label property table.
		/// </summary>
		public const string PropertyNameTitle = "title";
		public const string PropertyNameDescription = "description";
		public const string PropertyNameIcon = "icon";
		public const string PropertyNameColor = "color";

		public const string BehaviorTriggerAction = "action";

		public const string ClientClassWpfTouchscreen = "cz.brabevo.uip.client.wpf.touchscreen";
		public const string ClientClassWpfDesktop = "cz.brabevo.uip.client.wpf.desktop";
		public const string ClientClassiOSiPhone = "cz.brabevo.uip.client.ios.iphone";

		/// <summary>
		/// Passed to SelectSingleNode, so it matches a direct child element named restrictions.
		/// </summary>
		public const string XPathRestrictions = "restrictions";

		public const string RestrictionLayoutScale = "welnetec.layout.scale";
		/// <summary>
		/// Both Importance getters parse this value as an en-US number and fall back to 1.0.
		/// </summary>
		public const string RestrictionImportance = "welnetec.importance";
		public const string RestrictionIC = "welnetec.ic";
	}
}
