/*
 * Behavior for a DevExpress TableView that sizes all columns to fit their content. It fits once
 * when attached and again every time the view raises Loaded, so a view attached before loading, or
 * loaded into the tree again, is refitted.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using System;
using System.Windows;

namespace FenleLix.InfrastructureLayer.Details.Behaviors
{
    public class BestFitBehavior : Behavior<TableView>
    {
        private TableView AssociatedTableView
        {
            get
            {
                return AssociatedObject;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedTableView.BestFitColumns();

            AssociatedTableView.Loaded += OnAssociatedTableViewLoaded;
        }

        protected override void OnDetaching()
        {
            // Unhooked before base detaching so the view stops calling back into a detached
            // behavior.
            AssociatedTableView.Loaded -= OnAssociatedTableViewLoaded;

            base.OnDetaching();
        }

        private void OnAssociatedTableViewLoaded(object sender, EventArgs e)
        {
            AssociatedTableView.BestFitColumns();
        }
    }
}
