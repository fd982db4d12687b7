/*
 * Rebuilds an abstract interface into a paged tree, starting from the elements of the first child
 * container of the input's root. GenerateSubContainer builds each level: a back trigger first,
 * then the elements, with "Next"/"Previous" triggers inserted between pairs when there are more
 * than four. When a level ends up with more than four entries, it is split into titled tab
 * containers of four. AddSubWidget keeps widgets as they are and rebuilds each container
 * recursively through GenerateSubContainer, extending the label path that names the back trigger
 * and the tab titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;

namespace WelneTec.Mappings.Heuristics
{
    class TransformAUIForVI : IHeuristic
    {

        public bool CheckAndInit(Context context)
        {
            return false;
        }

        public double EstimatedEffort(System.Collections.Generic.List<IAbstractElement> mappingVector)
        {
            return 1.0;
        }

        /// <summary>
        /// The trigger's label holds only a "title" property, and its restriction and behavior
        /// tables are empty.
        /// </summary>
        private TriggerAbstractWidget IntroduceTriggerAbstractWidget(String title)
        {
            TriggerAbstractWidget button = new TriggerAbstractWidget();
            Dictionary<string, Property> labelProperties = new Dictionary<string, Property>();
            labelProperties.Add("title", new Property("title", null, title));
            button.Label = new WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel(labelProperties);
            button.Restrictions = new System.Collections.Hashtable();
            button.Behaviors = new System.Collections.Hashtable();
            return button;
        }

        private IAbstractElement AddSubWidget(IAbstractElement inputElement, List<String> path, AbstractInterface newAUI)
        {
            // The same widget object is placed in the new tree, so both interfaces share it.
            if (inputElement is IAbstractWidget)
            {
                return inputElement;
            }
            else if (inputElement is IAbstractContainer)
            {
                List<IAbstractElement> newElements = (inputElement as IAbstractContainer).Elements;
                // A copy of the caller's path, so a label added here reaches only this container's
                // own pages and not the containers that come after it.
                List<String> newPath = new List<String>(path);

                if (inputElement.Label != null)
                {
                    WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel label = inputElement.Label;
                    if (label.Text != null && label.Text.Value != null)
                    {
                        newPath.Add(label.Text.Value);
                    }
                }
                // The rebuilt container keeps the original label object, gets empty property
                // dictionaries, and takes its children from a recursive GenerateSubContainer call
                // with the extended path.
                return new GenericAbstractContainer(newAUI, new Dictionary<string,Property>(),new Dictionary<string,Property>(), inputElement.Label, GenerateSubContainer(newElements, newAUI, newPath));
            }
            // An element that is neither a widget nor a container gives null, and the caller adds
            // that null to its list as it is.
            return null;

        }


        private System.Collections.Generic.List<IAbstractElement> GenerateSubContainer(System.Collections.Generic.List<IAbstractElement> inputElements, AbstractInterface newAUI, List<String> path)
        {
            System.Collections.Generic.List<IAbstractElement> newElements = new System.Collections.Generic.List<IAbstractElement>();
            TriggerAbstractWidget backButton = new TriggerAbstractWidget();
            Dictionary<String, Property> labelProperties = new Dictionary<string, Property>();

            String pathName = "";
            if (path.Count > 0)
            {
                // Only the last path entry names this level; the path [Settings, Audio] gives a
                // back trigger titled ".. Audio".
                pathName = path[path.Count - 1];
            }
            labelProperties.Add("title", new Property("title", null, ".. " + pathName));
            backButton.Label = new WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel(labelProperties);
            backButton.Restrictions = new System.Collections.Hashtable();
            backButton.Behaviors = new System.Collections.Hashtable();
            newElements.Add(backButton);

            // Up to four inputs are copied in order. With more, a "Next" and "Previous" pair goes
            // before every even index from 2 on, so 6 inputs give back, e0, e1, Next, Previous,
            // e2, e3, Next, Previous, e4, e5: 11 entries.
            if (inputElements.Count <= 4)
            {
                foreach (IAbstractElement inputElement in inputElements)
                {
                    newElements.Add(AddSubWidget(inputElement, path, newAUI));
                }
            }
            else
            {
                for (int i = 0; i < inputElements.Count; i++)
                {
                    IAbstractElement inputElement = inputElements[i];
                    if (i % 2 == 0 && i != 0)
                    {
                        newElements.Add(IntroduceTriggerAbstractWidget("Next"));
                        newElements.Add(IntroduceTriggerAbstractWidget("Previous"));
                    }

                    newElements.Add(AddSubWidget(inputElement, path, newAUI));
                }
            }

            //Tabify
            if (newElements.Count > 4)
            {
                // The entries are cut into consecutive groups of four, with the rest in the last
                // group; 11 entries give pages = ceil(11 / 4.0) = 3 and tabs of 4, 4 and 3, titled
                // with the path name and 1/3 to 3/3. Four inputs also reach this step, because the
                // back trigger makes five entries, which become tabs of 4 and 1.
                List<IAbstractElement> newTabifiedElements = new System.Collections.Generic.List<IAbstractElement>();
                int subPathCounter = 1;
                double pages = Math.Ceiling(newElements.Count / 4.0);
                for (int i = 0; i < newElements.Count; i = i + 4)
                {
                    WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel containerLabel = new WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel(new Dictionary<string, Property>() { {"title", new Property("title", null, String.Format("{0} {1}/{2}", pathName, subPathCounter, pages)) } });
                    int quantity=4;
                    if ((newElements.Count - i) < 4)
                    {
                        quantity = newElements.Count - i;
                    }
                    // GetRange copies the references into a new list, so each tab owns its own
                    // list while the entries themselves are shared.
                    List<IAbstractElement> elementsInTab = newElements.GetRange(i, quantity);
                    GenericAbstractContainer tab = new GenericAbstractContainer(newAUI, new Dictionary<String, Property>(), new Dictionary<string, Property>(), containerLabel, elementsInTab);
                    newTabifiedElements.Add(tab); 
                    subPathCounter++;
                }
                // After this step the level holds only the tab containers, and the back and paging
                // triggers sit inside them.
                newElements = newTabifiedElements;

            }
            return newElements;
        }

        public IAbstractInterface TransformAUI(IAbstractInterface input)
        {
            // The root is replaced below. The first element of the input root must be a container,
            // because a failed "as" cast gives null and reading Elements would then throw.
            AbstractInterface newAUI = new AbstractInterface(input as AbstractInterface);

            List<IAbstractElement> elements = (input.RootContainer.Elements[0] as IAbstractContainer).Elements;

            //Set new roots
            Dictionary<string, Property> labelProperties = new Dictionary<string, Property>();
            // The new root gets an empty label dictionary and holds the generated top level, built
            // with an empty path.
            newAUI.RootContainer = new GenericAbstractContainer(newAUI, new Dictionary<string, Property>(),new Dictionary<string, Property>(),new WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels.AbstractLabel(labelProperties),GenerateSubContainer(elements,newAUI,new List<string>()));

            return newAUI;
        }
    }
}
