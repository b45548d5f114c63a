/*
 * Binds a wizard page UserControl to its PageViewModel and chains pages through the model's
 * NextPage. Model changes, possibly raised on worker threads, are routed through OnUi to the
 * virtual OnViewModelChanged on the page's thread. GetPages collects the page and every following
 * one into a PageCollection whose Dispose disposes them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ReplicationUtilite.ViewModels;

namespace ReplicationUtilite.Views
{
    /// <summary>
    /// Страница мастера над своей моделью.
    /// </summary>
    public class WizardPage : UserControl
    {
        protected WizardPage(PageViewModel viewModel)
        {
            ViewModel = viewModel;
            Dock = DockStyle.Fill;
            Padding = new Padding(8);
            viewModel.PropertyChanged += (sender, args) => OnUi(() => OnViewModelChanged(args.PropertyName));
        }

        public PageViewModel ViewModel { get; private set; }

        public WizardPage NextPage
        {
            get { return ViewModel.NextPage; }
        }

        /// <summary>This page and the pages after it, to dispose together.</summary>
        public PageCollection GetPages()
        {
            var pages = new PageCollection();
            // Follows NextPage until null, so the chain must end; the list starts with this page.
            for (var page = this; page != null; page = page.NextPage)
                pages.Add(page);
            return pages;
        }

        protected virtual void OnViewModelChanged(string propertyName)
        {
        }

        /// <summary>Runs the action on the page's thread; models change from worker threads too.</summary>
        protected void OnUi(Action action)
        {
            if (IsDisposed)
                return;
            // From another thread the action is posted only once a handle exists; without a handle
            // it is dropped. On the page's own thread it runs at once.
            if (InvokeRequired && IsHandleCreated)
                BeginInvoke(action);
            else if (!InvokeRequired)
                action();
        }

        public sealed class PageCollection : List<WizardPage>, IDisposable
        {
            public void Dispose()
            {
                // Disposes pages in chain order.
                ForEach(page => page.Dispose());
            }
        }
    }
}
