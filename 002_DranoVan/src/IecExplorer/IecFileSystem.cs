/*
 * Shows a device's file store as a checkable tree and downloads the checked files. ConnectCommand
 * reads the path list over MMS and merges each path into the tree under Root, one node per
 * "/"-separated segment. DownloadCommand asks for a target folder, collects the paths of checked
 * leaf nodes and has the storage manager copy them there. Both commands take the address from the
 * data model's selected source adapter.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Dynamics.Frameworks.Relay.ComponentModel;
using DranoVan.Windows.Base;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Dynamics.Frameworks.MMS;
using System;

namespace DranoVan.IecExplorer
{
    public class IecFileNode : NotificationBaseObject
    {
        internal IecFileNode Parent;
        public string Content { get; private set; }
        public ObservableCollection<IecFileNode> Nodes { get; private set; }
        public IecFileNode(IecFileNode parent, string content)
        {
            Parent = parent;
            Content = content;
            Nodes = new ObservableCollection<IecFileNode>();
            IsChecked = true;
        }
        private bool _IsChecked = true;
        /// <summary>
        /// A change cascades to every descendant, so checking a folder checks its whole subtree.
        /// The cascade runs only when SetPropertyValue returns true.
        /// </summary>
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                if (SetPropertyValue(nameof(IsChecked), value, ref _IsChecked))
                {
                    foreach (IecFileNode node in Nodes)
                        node.IsChecked = value;
                }
            }
        }
        /// <summary>
        /// Linear search returning the first child with matching content, or null.
        /// </summary>
        public IecFileNode GetNode(string content)
        {
            foreach (IecFileNode fileNode in Nodes)
                if (fileNode.Content == content)
                    return fileNode;
            return null;
        }
    }
    public class IecFileSystem : NotificationBaseObject
    {
        private readonly IecDataModel _Parent;
        public IecFileNode Root { get; private set; }
        public IecFileSystem(IecDataModel parent)
        {
            _Parent = parent;
            Root = new IecFileNode(null, string.Empty);
        }
        private ICommand _ConnectCommand;
        public ICommand ConnectCommand
        {
            get
            {
                if (_ConnectCommand == null)
                    _ConnectCommand = new RelayCommand(param => ConnectCommandEval(param));
                return _ConnectCommand;
            }
        }
        private void ConnectCommandEval(object name)
        {
            const int TestPort = 102;

            // The port starts at 102 and is passed by ref so the host-string parser can replace
            // it.
            int port = TestPort;
            string address = MmsHelper.ParseHostString(_Parent.SelectedSourceAdapter.IP, ref port);
            try
            {
                MmsStorageManager storageManager = new MmsStorageManager(address, port);
                string[] paths = storageManager.ReadPaths();
                // Paths "a/b/c.txt" and "a/d.txt" give one node "a" holding "b" (with "c.txt") and
                // "d.txt". Existing nodes are reused and the tree is never cleared here, so
                // connecting again only adds missing entries.
                foreach(string path in paths)
                {
                    IecFileNode parent = Root;
                    string[] bits = path.Split('/');
                    foreach (string bit in bits)
                    {
                        IecFileNode node = parent.GetNode(bit);
                        if (node == null)
                        {
                            node = new IecFileNode(parent, bit);
                            parent.Nodes.Add(node);
                        }
                        parent = node;
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        private ICommand _DownloadCommand;
        public ICommand DownloadCommand
        {
            get
            {
                if (_DownloadCommand == null)
                    _DownloadCommand = new RelayCommand(param => DownloadCommandEval(param));
                return _DownloadCommand;
            }
        }
        private readonly List<string> _FilePaths = new List<string>();
        /// <summary>
        /// Appends each node's content to the path and adds only checked leaves; a folder's own
        /// check state is never consulted. From Root's child "a", leaf "c.txt" under "b" yields
        /// "a/b/c.txt".
        /// </summary>
        private void RecursivePavePaths(string parentPath, IecFileNode parentNode)
        {
            parentPath += parentNode.Content;
            if (parentNode.Nodes.Count == 0)
            {
                if (parentNode.IsChecked)
                    _FilePaths.Add(parentPath);
                return;
            }
            parentPath += "/";
            foreach (IecFileNode fileNode in parentNode.Nodes)
                RecursivePavePaths(parentPath, fileNode);
        }
        private void DownloadCommandEval(object parampampam)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                return;
            string targetFolder = folderBrowserDialog.SelectedPath;
            string sourceFolder = string.Empty;
            // The list is a field filled by RecursivePavePaths, so it is cleared before each
            // collection. Starting from Root's children keeps Root's empty content out of every
            // path.
            _FilePaths.Clear();
            foreach (IecFileNode fileNode in Root.Nodes)
                RecursivePavePaths(sourceFolder,fileNode);
            const int TestPort = 102;
            int port = TestPort;
            string address = MmsHelper.ParseHostString(_Parent.SelectedSourceAdapter.IP, ref port);
            try
            {
                MmsStorageManager storageManager = new MmsStorageManager(address, port);
                storageManager.LoadFiles(_FilePaths.ToArray(), targetFolder);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }
    }
}
