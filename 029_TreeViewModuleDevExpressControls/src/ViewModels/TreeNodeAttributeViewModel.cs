/*
 * Groups the same-named attribute of each merged parameter into one row or cell. It shows their
 * common value, or the empty value of their type when the values differ. An edit is copied into
 * each of them.
 */
using System.Collections.Generic;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// An attribute row (or attribute column of a parameter row): the attributes of one name of the
    /// merged parameters.
    /// </summary>
    public class TreeNodeAttributeViewModel : TreeNodeViewModel
    {
        /// <summary>
        /// Hides the attribute whatever the state of its nodes.
        /// </summary>
        private readonly bool _areAttributesVisible;

        /// <summary>
        /// Attributes have no guid of their own, so the base gets null.
        /// </summary>
        public TreeNodeAttributeViewModel(int id, int parentId, string name, string dataTemplate,
            IEnumerable<ITreeNodeAttribute> nodes, TreeNodeViewModel parent, bool areAttributesVisible, IEnumerable<ContextMenuViewModel> menu)
            : base(id, parentId, null, name, dataTemplate, nodes, parent, menu)
        {
            _areAttributesVisible = areAttributesVisible;
            // Any null nodes have already been dropped by the base constructor.
            AttributeNodes = Nodes.Cast<ITreeNodeAttribute>().ToList();
        }

        public IReadOnlyList<ITreeNodeAttribute> AttributeNodes { get; }

        /// <summary>
        /// Both the flag and the base conditions must hold.
        /// </summary>
        public override bool IsVisible => _areAttributesVisible && base.IsVisible;

        public ITypableValue Value
        {
            get
            {
                var values = AttributeNodes.Select(attribute => attribute.Value).ToList();
                var first = values.FirstOrDefault();
                // Equals defers to the values' own comparison; with no attributes, first and the
                // result are null.
                return values.All(value => Equals(value, first)) ? first : first?.NullValue;
            }
            set
            {
                foreach (var attribute in AttributeNodes)
                {
                    // Each attribute gets its own clone, so later edits to one do not reach the
                    // others.
                    attribute.Value = (ITypableValue)value.Clone();
                }
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
