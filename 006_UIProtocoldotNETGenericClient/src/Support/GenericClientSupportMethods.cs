using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UiTv.Utils;
using UIProtocol.Client;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.dotNET.GenericClient.Converters;
using Behavior = UiTv.Renderer.Behavior;
using ModelItem = UiTv.Renderer.ModelManager.ModelItem;
using Property = UiTv.Renderer.Property;


namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// Utility functions shared throughout the generic client
    /// </summary>
    public static class GenericClientSupportMethods
    {
        private delegate void RemoveWidgetDelegate(UIElement elementToBeRemoved, UIElement targetContainer);

        private delegate void ClearBindingDelegate(List<BoundProperty> boundProperties);

        /// <summary>
        /// Binds properties
        /// </summary>
        /// <param name="boundProperties">List with bound properties as ref.</param>
        /// <param name="modelManagerReference"></param>
        public static void SetBindingToBoundProperties(List<BoundProperty> boundProperties, ModelManager modelManagerReference)
        {
            foreach (var boundProperty in boundProperties)
            {
                SetBindingToProperty(boundProperty.Element, boundProperty.Property, boundProperty.Dp, boundProperty.Converter, modelManagerReference);
            }   
        }

        /// <summary>
        /// Removes the specific behavior property when a built-in behavior overrides it with a default value
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="properties"></param>
        public static void RemoveSpecificBehaviorProperty(string propertyName, List<Property> properties)
        {
            // Only the first property with the name is removed; the break also avoids modifying
            // the list while enumerating it.
            foreach (var oneProperty in properties)
            {
                if (oneProperty.Name == propertyName)
                {
                    properties.Remove(oneProperty);
                    break;
                }
            }
        }

        /// <summary>
        /// Places a widget in the target container based on a given layout and position
        /// </summary>
        /// <param name="elementToBePlaced">the element to be placed in the target container</param>
        /// <param name="targetContainer">the target container</param>
        /// <param name="position">the position of the element in the target container</param>
        /// <param name="layout">the layout of the target container</param>
        /// <param name="modelManagerReference"></param>
        public static void PlaceWidget(UIElement elementToBePlaced, UIElement targetContainer, IPosition position, ILayout layout, ModelManager modelManagerReference)
        {
            // Without a position, any Panel simply takes the element and the layout is ignored.
            if (position == null)
            {
                if (targetContainer is Panel)
                {
                    ((Panel)targetContainer).Children.Add(elementToBePlaced);
                    return;
                }
            }

            if (layout != null)
            {
                if (layout.Class == "public.grid")
                {
                    // For a grid layout a non-Grid container gets nothing, because the branch
                    // returns either way.
                    if (targetContainer is Grid)
                    {
                        ((Grid)targetContainer).Children.Add(elementToBePlaced);

                        List<BoundProperty> boundProperties = new List<BoundProperty>();

                        if (position != null)
                        {
                            // Each lookup throws if the key is absent, so a grid position must
                            // carry row, column, spread.x and spread.y.
                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["row"], Grid.RowProperty, new StringToIntConverter()));
                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["column"], Grid.ColumnProperty, new StringToIntConverter()));

                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["spread.x"], Grid.ColumnSpanProperty, new StringToIntConverter()));
                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["spread.y"], Grid.RowSpanProperty, new StringToIntConverter()));

                        }

                        SetBindingToBoundProperties(boundProperties, modelManagerReference);
                    }
                    return;
                }
                else if (layout.Class == "public.flow")
                {
                    // Both branches add to Children; a container that is not a Panel throws
                    // InvalidCastException.
                    if (targetContainer is StackPanel)
                    {
                        ((StackPanel)targetContainer).Children.Add(elementToBePlaced);
                    }
                    else
                    {
                        ((Panel)targetContainer).Children.Add(elementToBePlaced);
                    }
                    return;
                }
                else if (layout.Class == "public.wrap")
                {
                    if (targetContainer is WrapPanel)
                    {
                        ((WrapPanel)targetContainer).Children.Add(elementToBePlaced);
                    }
                    else
                    {
                        ((Panel)targetContainer).Children.Add(elementToBePlaced);
                    }
                    return;
                }
            }

            // Canvas and Grid are checked separately; a Grid reaching here is positioned by
            // margins from x and y.
            if (targetContainer is Canvas)
            {
                ((Panel)targetContainer).Children.Add(elementToBePlaced);
            }

            if (targetContainer is Grid)
            {
                ((Grid)targetContainer).Children.Add(elementToBePlaced);

                if (position != null)
                {
                    if (elementToBePlaced is FrameworkElement)
                    {
                        FrameworkElement frameworkElementToBePlaced = (FrameworkElement)elementToBePlaced;

                        List<BoundProperty> boundProperties = new List<BoundProperty>();

                        if (position.Properties.ContainsKey("x"))
                        {
                            frameworkElementToBePlaced.HorizontalAlignment = HorizontalAlignment.Left;
                            // Looks up "y" as well; a position with x but no y passes null, and the
                            // converter then keeps the current top margin.
                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["x"], FrameworkElement.MarginProperty, new StringToMarginLeftConverter(frameworkElementToBePlaced, modelManagerReference, (IProperty)position.Properties["y"])));
                        }

                        SetBindingToBoundProperties(boundProperties, modelManagerReference);

                        // A fresh list keeps the x binding from being set a second time.
                        boundProperties = new List<BoundProperty>();

                        if (position.Properties.ContainsKey("y"))
                        {
                            frameworkElementToBePlaced.VerticalAlignment = VerticalAlignment.Top;
                            boundProperties.Add(new BoundProperty(elementToBePlaced, (IProperty)position.Properties["y"], FrameworkElement.MarginProperty, new StringToMarginTopConverter(frameworkElementToBePlaced, modelManagerReference, (IProperty)position.Properties["x"])));
                        }

                        SetBindingToBoundProperties(boundProperties, modelManagerReference);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a widget from its container
        /// </summary>
        /// <param name="elementToBeRemoved">the element to be removed from the target container</param>
        /// <param name="targetContainer">the target container</param>
        public static void RemoveWidget(UIElement elementToBeRemoved, UIElement targetContainer)
        {
            if (targetContainer is Canvas || targetContainer is Grid)
            {
                // WPF elements may only be changed on their dispatcher thread; other threads
                // marshal the call there synchronously.
                if (targetContainer.Dispatcher.Thread == Thread.CurrentThread)
                {
                    if (elementToBeRemoved != null)
                    {
                        // Hidden first so the element stops drawing even if removal fails.
                        elementToBeRemoved.Visibility = Visibility.Hidden;
                        ((Panel)targetContainer).Children.Remove(elementToBeRemoved);
                    }
                }
                else
                {
                    //we are not on the right thread, going recourse
                    targetContainer.Dispatcher.Invoke(new RemoveWidgetDelegate(RemoveWidget), elementToBeRemoved, targetContainer);
                }
            }
        }

        /// <summary>
        /// Sets the binding between UI and model.
        /// </summary>
        /// <param name="elementReference">The element whose property will be changed according to the model</param>
        /// <param name="elementProperty">the UI property</param>
        /// <param name="dependencyProperty">the UI property (dependency property)</param>
        /// <param name="converter">converter from model values to UI property values</param>
        /// <param name="modelManagerReference">reference to modelManagerReference</param>
        public static void SetBindingToProperty(DependencyObject elementReference, IProperty elementProperty, DependencyProperty dependencyProperty,
                                                IValueConverter converter, ModelManager modelManagerReference)
        {
            if (elementProperty != null)
            {
                string modelKey = elementProperty.Key;

                if ((!string.IsNullOrEmpty(modelKey)))
                {
                    try
                    {
                        // Model keys have the form "scope:item", split at the last colon; "a:b:c"
                        // gives scope "a:b" and item "c". A key with no colon makes Substring
                        // throw, which is logged below.
                        string modelScope = modelKey.Substring(0, modelKey.LastIndexOf(":"));
                        string modelItem = modelKey.Substring(modelKey.LastIndexOf(":") + 1);

                        Binding binding = null;

                        //if no converter involved - bind directly to model item
                        //Directly binding to ModelItem is (should be) more efficient as the XAML engine is able to 
                        //avoid the boxing/unboxing issues (double <-> double?), but we wouldn't 
                        //gain too much using it with a converter involved anyway
                        bool directlyBoundToModelItem = false;
                        if (!(converter is StringToMarginTopConverter) && !(converter is StringToMarginLeftConverter))
                        {
                            try
                            {
                                // Binding straight to the model item is tried first; a missing
                                // scope or item throws and falls back to the path binding.
                                ModelItem item = (ModelItem)modelManagerReference[modelScope].Values[modelItem];
                                binding = new Binding("Value") { Source = item };
                                directlyBoundToModelItem = true;
                            }
                            catch (System.Exception e)
                            {
                                //this is not an expected behaviour, but shouldn't break anything, we just want to log it
                                Log.Write(SeverityEnum.DEB, string.Format("Error while trying direct binding, will degrade to original model-wide binding. Exception message: {0}", e.Message));
                            }
                        }

                        if (!directlyBoundToModelItem)
                        {
                            //The XAML engine will include this line in the visual tree  - simulates: "Model[scope][item]" 
                            binding = new Binding(string.Format("Model[{0}][{1}]", modelScope, modelItem)) { Source = modelManagerReference };
                        }

                        if (converter != null)
                        {
                            binding.Converter = converter;
                        }

                        // One-way only: the model drives the element and the element never writes
                        // back.
                        binding.BindsDirectlyToSource = false; //TwoWay binding mode requires this to be false and makes no sense at launch
                        binding.Mode = BindingMode.OneWay; //output property of the element is has to take the value from the model


                        BindingOperations.SetBinding(elementReference, dependencyProperty, binding);

                    }
                    catch (System.Exception ex)
                    {
                        Log.Write(SeverityEnum.DEB, string.Format("Exception in binding. Exception message: {0}", ex.Message));
                    }
                }
                else
                {
                    // Without a model key the literal value is applied once, with no binding.
                    object value = elementProperty.Value;
                    if (converter != null) value = converter.Convert(value, System.Type.GetType("string"), null, null);
                    if (value != null)
                    {
                        elementReference.SetValue(dependencyProperty, value);
                    }
                }
            }
        }

        /// <summary>
        /// Manage behaviour.
        /// </summary>
        /// <param name="behavior">The behavior.</param>
        /// <param name="widgetReference">The widget that's managing the behaviour.</param>
        /// <param name="clientManagerReference">Reference to clientManager.</param>
        public static bool ManageBehaviour(Behavior behavior, IWidget widgetReference, ClientManager clientManagerReference)
        {
            UIEvent behaviorEvent = new UIEvent(behavior.Action);
            if (widgetReference != null) behaviorEvent.Properties.Add(new Property("element", ((InterfaceNode)widgetReference).Class));
            foreach (var property in behavior.Properties)
            {
                // "MODEL_FAIL" is sent when neither a literal value nor a model value exists.
                string value = "MODEL_FAIL";
                if (property.Value != null)
                {
                    value = property.Value.ToString();
                }
                // A resolved model value takes precedence over the literal value.
                object modelValue = clientManagerReference.ModelManager.ResolveModelKey(property.Key);
                if (modelValue != null)
                {
                    value = modelValue.ToString();
                }

                behaviorEvent.Properties.Add(new Property(property.Name, value));

            }
            clientManagerReference.UIEventManager.Send(behaviorEvent);
            return true;
        }

        /// <summary>
        /// Clears data bindings for a list of properties.
        /// </summary>
        /// <param name="boundProperties">List with bound properties reference.</param>
        public static void ClearBinding(List<BoundProperty> boundProperties)
        {
            foreach (var boundProperty in boundProperties)
            {
                // Tests the first element's thread and, when it differs, hands the whole list to
                // that dispatcher; so all elements are assumed to share one dispatcher.
                if (boundProperty.Element.Dispatcher.Thread == Thread.CurrentThread)
                {
                    BindingOperations.ClearBinding(boundProperty.Element, boundProperty.Dp);
                }
                else
                {
                    //we are not on the right thread, going recourse
                    boundProperty.Element.Dispatcher.Invoke(new ClearBindingDelegate(ClearBinding), boundProperties);
                }
            }
        }
    }
}
