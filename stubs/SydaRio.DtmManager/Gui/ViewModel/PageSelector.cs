// Stand-in for the DTM framework's page tree (SydaRio.DtmManager.Gui.ViewModel), written from its callers.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>The summary state of parameters.</summary>
    public enum ParameterState
    {
        /// <summary>As read.</summary>
        Initial,
        /// <summary>Changed by the user.</summary>
        Modified,
        /// <summary>The same as in the device.</summary>
        OnlineFileMatch
    }

    /// <summary>A node of the page tree.</summary>
    public interface IPageSelectorNode
    {
        /// <summary>The page of the node, null for a separator.</summary>
        PageViewModel PageViewModel { get; }
    }

    /// <summary>The page tree of a UI: its nodes in order and the selected one.</summary>
    public class PageSelectorViewModel : ViewModelElement
    {
        private PageSelectorItemViewModel _selectedNode;

        /// <summary>Raised when another node is selected.</summary>
        public event EventHandler SelectedNodeChanged;

        /// <summary>The nodes in tree order.</summary>
        public ObservableCollection<PageSelectorItemViewModel> Nodes { get; } = new ObservableCollection<PageSelectorItemViewModel>();

        /// <summary>The selected node.</summary>
        public PageSelectorItemViewModel SelectedNode
        {
            get => _selectedNode;
            set
            {
                if (SetProperty(ref _selectedNode, value))
                {
                    SelectedNodeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Modified if a page holds changes, else Initial.</summary>
        public ParameterState ParameterSummaryState
        {
            get
            {
                foreach (PageSelectorItemViewModel node in Nodes)
                {
                    if (node.PageViewModel != null && node.PageViewModel.State == ParameterState.Modified)
                    {
                        return ParameterState.Modified;
                    }
                }
                return ParameterState.Initial;
            }
        }

        /// <summary>Appends a node; a node marked selected becomes <see cref="SelectedNode"/>.</summary>
        public void AddNode(PageSelectorItemViewModel node)
        {
            node.Selector = this;
            Nodes.Add(node);
            if (node.IsSelected)
            {
                SelectedNode = node;
            }
        }

        /// <summary>Calls <paramref name="action"/> for every node.</summary>
        public void Iterate(Action<IPageSelectorNode, object> action)
        {
            foreach (PageSelectorItemViewModel node in Nodes)
            {
                action(node, null);
            }
        }
    }

    /// <summary>A node of the page tree: a page with its view type, or a separator line.</summary>
    public class PageSelectorItemViewModel : ViewModelElement, IPageSelectorNode
    {
        private bool _isSelected;
        private bool _visible = true;
        private bool _isExpanded;

        /// <summary>Creates a page node; the page is connected to <paramref name="owner"/>.</summary>
        public PageSelectorItemViewModel(string title, string pageId, Type viewType, PageViewModel pageViewModel, DtmUiViewModel owner)
            : this(title, pageId, owner)
        {
            ViewType = viewType;
            PageViewModel = pageViewModel;
            pageViewModel.PageId = pageId;
            pageViewModel.Initialize(owner);
        }

        /// <summary>Creates a node without a page (a separator).</summary>
        public PageSelectorItemViewModel(string title, string id, DtmUiViewModel owner)
        {
            Title = title;
            Id = id;
        }

        /// <summary>The shown title.</summary>
        public string Title { get; }

        /// <summary>The id (the page id of a page node).</summary>
        public string Id { get; }

        /// <summary>The view shown for the page.</summary>
        public Type ViewType { get; }

        /// <inheritdoc />
        public PageViewModel PageViewModel { get; }

        /// <summary>True if the node is selected.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                if (value && Selector != null)
                {
                    Selector.SelectedNode = this;
                }
            }
        }

        /// <summary>True if the node is shown.</summary>
        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        /// <summary>True if the node is expanded.</summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        internal PageSelectorViewModel Selector { get; set; }

        /// <summary>
        /// Creates the page's view with the page as its data context; loading and unloading the view tell the page.
        /// </summary>
        public FrameworkElement CreateView()
        {
            if (ViewType == null)
            {
                return null;
            }
            var view = (FrameworkElement)Activator.CreateInstance(ViewType);
            view.DataContext = PageViewModel;
            view.Loaded += (sender, e) => PageViewModel.PageControlLoaded();
            view.Unloaded += (sender, e) => PageViewModel.PageControlUnloaded();
            return view;
        }
    }
}
