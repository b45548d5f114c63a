/*
 * Gathers the merged parameters at one place in the trees into a single row. The attributes that
 * every parameter carries become one TreeNodeAttributeViewModel cell each. The row's validation
 * errors are taken from the first parameter that reports one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// A parameter row. Its value is the parameters' common value, or the empty value of their type
    /// when the trees differ; an edit is written to every parameter of the row.
    /// </summary>
    public class TreeNodeParameterViewModel : TreeNodeViewModel, IDataErrorInfo
    {
        public TreeNodeParameterViewModel(int id, int parentId, object guid, string name, string dataTemplate,
            IEnumerable<ITreeNodeParameter> nodes, TreeNodeViewModel parent, bool areAttributesVisible, IEnumerable<ContextMenuViewModel> menu)
            : base(id, parentId, guid, name, dataTemplate, nodes, parent, menu)
        {
            // The cast throws if any source node is not a parameter.
            Parameters = Nodes.Cast<ITreeNodeParameter>().ToList();
            Attributes = new Dictionary<string, TreeNodeAttributeViewModel>();

            var first = Parameters.FirstOrDefault();
            if (first == null)
            {
                // A row with no parameters gets no attribute cells.
                return;
            }
            // The first parameter's attributes decide which names can become columns.
            foreach (var attribute in first.Children.OfType<ITreeNodeAttribute>())
            {
                // For each parameter this takes its first attribute of that name, or null if it
                // has none.
                var sameAttributes = Parameters.Select(parameter => parameter.Children.OfType<ITreeNodeAttribute>()
                                                                             .FirstOrDefault(other => other.Name == attribute.Name))
                                               .ToList();
                // Skipped when any parameter lacks the name or a duplicate name was already taken:
                // if the second parameter of three has no attribute B, there is no B cell.
                if (sameAttributes.Any(other => other == null) || Attributes.ContainsKey(attribute.Name))
                {
                    continue;
                }
                // The cell gets id -1 and this row's id as parent; it is not a row in the flat
                // list.
                Attributes[attribute.Name] = new TreeNodeAttributeViewModel(-1, id, attribute.Name, attribute.DataTemplate,
                    sameAttributes, this, areAttributesVisible, Enumerable.Empty<ContextMenuViewModel>());
            }
        }

        public IReadOnlyList<ITreeNodeParameter> Parameters { get; }

        /// <summary>
        /// The attributes all parameters of the row have, by name (one grid column each).
        /// </summary>
        public Dictionary<string, TreeNodeAttributeViewModel> Attributes { get; }

        public ITypableValue Value
        {
            get
            {
                var values = Parameters.Select(parameter => parameter.Value).ToList();
                var first = values.FirstOrDefault();
                // The values are compared with their own Equals; a mix yields the first value's
                // NullValue, and no parameters yields null.
                return values.All(value => Equals(value, first)) ? first : first?.NullValue;
            }
            set
            {
                foreach (var parameter in Parameters)
                {
                    // Each parameter gets its own clone of the edited value.
                    parameter.Value = (ITypableValue)value.Clone();
                }
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// The error is null when no parameter reports one.
        /// </summary>
        public string Error => Parameters.Select(parameter => parameter.Error).FirstOrDefault(error => !string.IsNullOrEmpty(error));

        /// <summary>
        /// A column reports the first non-empty error any parameter gives for it, or null.
        /// </summary>
        public string this[string columnName] =>
            Parameters.Select(parameter => parameter[columnName]).FirstOrDefault(error => !string.IsNullOrEmpty(error));
    }
}
