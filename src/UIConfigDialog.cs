/*
 * Shows a tree of configurable objects beside a property grid and forwards tree commands to the
 * selected object. Objects enter the tree through AddObject, which tags each node with its object
 * and, for IBaseObject tags, calls ConfigureTree so the object can add its own children through
 * this dialog. Selecting a node caches the node and its IBaseObject, moves tree focus between
 * objects, sets the toolbar from the object's capabilities and puts the tag into the grid. Toolbar
 * clicks act on that cached pair, and the Clipboard field carries a copied object reference from
 * one selection to the next. Grid edits go straight to the objects, so OK and Cancel only close
 * the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary> Dialog that shows configurable objects in a tree and edits the selected one in a property grid. </summary>
	public class UIConfigDialog : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem Reset;
        private System.Windows.Forms.ToolBarButton Copy2;
        private System.Windows.Forms.ToolBarButton Paste2;
        private System.Windows.Forms.ToolBarButton Cut2;
        private System.Windows.Forms.ToolBarButton Cut3;
        private System.Windows.Forms.ToolBarButton Copy3;
        private System.Windows.Forms.ToolBarButton Insert3;
        private System.Windows.Forms.ToolBarButton Delete2;
        private System.Windows.Forms.ToolBarButton Paste3;
        private System.Windows.Forms.ToolBarButton Delete3;
        private System.Windows.Forms.ToolBarButton Insert;
        private System.Windows.Forms.ToolBarButton Reorder2;
        private System.Windows.Forms.ToolBarButton Reorder4;
        private System.Windows.Forms.ToolBarButton Reorder3;
        private System.Windows.Forms.ToolBarButton Reorder5;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.TreeView Tree;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton Cut4;
        private System.Windows.Forms.ToolBarButton Copy4;
        private System.Windows.Forms.ToolBarButton Paste4;
        private System.Windows.Forms.ToolBarButton Delete4;
        private System.Windows.Forms.ToolBarButton Insert2;
        private System.Windows.Forms.ToolBarButton Reorder1;
        private System.Windows.Forms.ToolBarButton Reorder6;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.PropertyGrid PropertyGrid1;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds a reference to the last copied or cut object, not a duplicate; it is passed to
        /// CanPaste and TreePaste as it is.
        /// </summary>
        private object Clipboard;
        /// <summary>
        /// The IBaseObject of the selected node, or null when that node's tag is of another type;
        /// the toolbar commands need it set.
        /// </summary>
        private IBaseObject baseobject;
        /// <summary>
        /// The selected node; it is set on every selection and cleared by Cut.
        /// </summary>
        private TreeNode treenode;
        private IBaseControl control;

        public UIConfigDialog(object parent)
        {
            // Required designer code */
            InitializeComponent();

            // Instrument object initialization
            this.Clipboard = null;
            this.baseobject = null;
            this.treenode = null; 
        }

		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )	components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIConfigDialog));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.Reorder5 = new System.Windows.Forms.ToolBarButton();
            this.Reorder3 = new System.Windows.Forms.ToolBarButton();
            this.Copy2 = new System.Windows.Forms.ToolBarButton();
            this.Paste2 = new System.Windows.Forms.ToolBarButton();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.Reset = new System.Windows.Forms.MenuItem();
            this.Cut2 = new System.Windows.Forms.ToolBarButton();
            this.Insert3 = new System.Windows.Forms.ToolBarButton();
            this.Delete2 = new System.Windows.Forms.ToolBarButton();
            this.Cut3 = new System.Windows.Forms.ToolBarButton();
            this.Copy3 = new System.Windows.Forms.ToolBarButton();
            this.Paste3 = new System.Windows.Forms.ToolBarButton();
            this.Delete3 = new System.Windows.Forms.ToolBarButton();
            this.Insert = new System.Windows.Forms.ToolBarButton();
            this.Reorder2 = new System.Windows.Forms.ToolBarButton();
            this.Reorder4 = new System.Windows.Forms.ToolBarButton();
            this.Cancel = new System.Windows.Forms.Button();
            this.Tree = new System.Windows.Forms.TreeView();
            this.OK = new System.Windows.Forms.Button();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.Cut4 = new System.Windows.Forms.ToolBarButton();
            this.Copy4 = new System.Windows.Forms.ToolBarButton();
            this.Paste4 = new System.Windows.Forms.ToolBarButton();
            this.Delete4 = new System.Windows.Forms.ToolBarButton();
            this.Insert2 = new System.Windows.Forms.ToolBarButton();
            this.Reorder1 = new System.Windows.Forms.ToolBarButton();
            this.Reorder6 = new System.Windows.Forms.ToolBarButton();
            this.PropertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // Reorder5
            // 
            this.Reorder5.ImageIndex = 6;
            this.Reorder5.ToolTipText = "Reorder Down";
            // 
            // Reorder3
            // 
            this.Reorder3.ImageIndex = 7;
            this.Reorder3.ToolTipText = "Reorder Up";
            // 
            // Copy2
            // 
            this.Copy2.ImageIndex = 1;
            this.Copy2.ToolTipText = "Copy";
            // 
            // Paste2
            // 
            this.Paste2.ImageIndex = 2;
            this.Paste2.ToolTipText = "Paste";
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.Reset });
            this.Reset.Index = 0;
            this.Reset.Text = "Reset";
            this.Reset.Click += new System.EventHandler(this.Reset_Click);
            // 
            // Cut2
            // 
            this.Cut2.ImageIndex = 0;
            this.Cut2.ToolTipText = "Cut";
            // 
            // Insert3
            // 
            this.Insert3.ImageIndex = 5;
            this.Insert3.ToolTipText = "Insert New";
            // 
            // Delete2
            // 
            this.Delete2.ImageIndex = 3;
            this.Delete2.ToolTipText = "Delete";
            // 
            // Cut3
            // 
            this.Cut3.ImageIndex = 3;
            this.Cut3.ToolTipText = "Cut";
            // 
            // Copy3
            // 
            this.Copy3.ImageIndex = 1;
            this.Copy3.ToolTipText = "Copy";
            // 
            // Paste3
            // 
            this.Paste3.ImageIndex = 2;
            this.Paste3.ToolTipText = "Paste";
            // 
            // Delete3
            // 
            this.Delete3.ImageIndex = 0;
            this.Delete3.ToolTipText = "Delete";
            // 
            // Insert
            // 
            this.Insert.ImageIndex = 6;
            this.Insert.ToolTipText = "Insert New";
            // 
            // Reorder2
            // 
            this.Reorder2.ImageIndex = 7;
            this.Reorder2.ToolTipText = "Reorder Up";
            // 
            // Reorder4
            // 
            this.Reorder4.ImageIndex = 8;
            this.Reorder4.ToolTipText = "Reorder Down";
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Cancel.Location = new System.Drawing.Point(112, 376);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(88, 27);
            this.Cancel.TabIndex = 8;
            this.Cancel.Text = "Cancel";
            this.Cancel.Visible = false;
            this.Cancel.Click += new System.EventHandler(this.OnDlgCancel);
            // 
            // Tree
            // 
            this.Tree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left)));
            this.Tree.HideSelection = false;
            this.Tree.ImageIndex = -1;
            this.Tree.LabelEdit = true;
            this.Tree.Location = new System.Drawing.Point(8, 40);
            this.Tree.Name = "Tree";
            this.Tree.SelectedImageIndex = -1;
            this.Tree.Size = new System.Drawing.Size(192, 325);
            this.Tree.TabIndex = 6;
            this.Tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeViewSelectionChanged);
            this.Tree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.Tree_AfterLabelEdit);
            // 
            // OK
            // 
            this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OK.Location = new System.Drawing.Point(16, 376);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(88, 27);
            this.OK.TabIndex = 7;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OnDlgOK);
            // 
            // toolBar1
            // 
            this.toolBar1.AutoSize = false;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.Cut3,
																						 this.Copy3,
																						 this.Paste3,
																						 this.Delete3,
																						 this.Insert,
																						 this.Reorder2,
																						 this.Reorder4
																					 });
            this.toolBar1.ButtonSize = new System.Drawing.Size(23, 22);
            this.toolBar1.Divider = false;
            this.toolBar1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(8, 8);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(188, 30);
            this.toolBar1.TabIndex = 9;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnTreeToolBarButtonClicked);
            // 
            // Cut4
            // 
            this.Cut4.ImageIndex = 3;
            this.Cut4.ToolTipText = "Cut";
            // 
            // Copy4
            // 
            this.Copy4.ImageIndex = 1;
            this.Copy4.ToolTipText = "Copy";
            // 
            // Paste4
            // 
            this.Paste4.ImageIndex = 2;
            this.Paste4.ToolTipText = "Paste";
            // 
            // Delete4
            // 
            this.Delete4.ImageIndex = 0;
            this.Delete4.ToolTipText = "Delete";
            // 
            // Insert2
            // 
            this.Insert2.ImageIndex = 6;
            this.Insert2.ToolTipText = "Insert New";
            // 
            // Reorder1
            // 
            this.Reorder1.ImageIndex = 7;
            this.Reorder1.ToolTipText = "Reorder Up";
            // 
            // Reorder6
            // 
            this.Reorder6.ImageIndex = 8;
            this.Reorder6.ToolTipText = "Reorder Down";
            // 
            // PropertyGrid1
            // 
            this.PropertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.PropertyGrid1.CommandsVisibleIfAvailable = true;
            this.PropertyGrid1.ContextMenu = this.contextMenu1;
            this.PropertyGrid1.LargeButtons = false;
            this.PropertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.PropertyGrid1.Location = new System.Drawing.Point(208, 40);
            this.PropertyGrid1.Name = "propertyGrid1";
            this.PropertyGrid1.Size = new System.Drawing.Size(288, 384);
            this.PropertyGrid1.TabIndex = 10;
            this.PropertyGrid1.Text = "propertyGrid1";
            this.PropertyGrid1.ToolbarVisible = false;
            this.PropertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
            this.PropertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // UIConfigDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(504, 432);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Tree);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.PropertyGrid1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "UIConfigDialog";
            this.Text = "Instrument Configuration";
            this.ResumeLayout(false);

        }
		#endregion


        public void RefreshPropGrid()
        {
            PropertyGrid1.Refresh();
        }

        public void SetSelectedObject(TreeNode tn)
        {
            if(tn == null)
            {
                // Only a null node does anything: it selects the first root, which throws when the
                // tree is empty. Setting SelectedNode can raise AfterSelect, which caches the same
                // node and object; the lines below set the object cache even when no event is
                // raised.
                this.Tree.SelectedNode  = this.treenode = this.Tree.Nodes[0];
                if(this.treenode.Tag is IBaseObject)
                    this.baseobject = (IBaseObject)this.treenode.Tag;
                else
                    this.baseobject = null;

                this.Tree.Select();
                this.Tree.SelectedNode.EnsureVisible();
            }
        }

        public TreeNode AddObject(System.Object baseobject, string Name)
        {
            // ConfigureTree receives the dialog and the new node, so the object can call AddObject
            // with this node as parent to build its subtree; a tag that is not an IBaseObject gets
            // a node with no children added here.
            TreeNode tn = Tree.Nodes.Add(Name);
            tn.Tag = baseobject;
            tn.EnsureVisible();
            if(baseobject is IBaseObject)
                ((IBaseObject)baseobject).ConfigureTree(this, tn);
            return tn;
        }

        public TreeNode AddObject(System.Object baseobject, string Name, TreeNode ParentNode)
        {
            TreeNode tn = ParentNode.Nodes.Add(Name);
            tn.Tag = baseobject;
            tn.EnsureVisible();
            if(baseobject is IBaseObject)
                ((IBaseObject)baseobject).ConfigureTree(this, tn);
            return tn;
        }

        public TreeNode AddObject(IBaseObject baseobject)
        {
            // The label comes from GetName, the same value that Tree_AfterLabelEdit reads back
            // after a rename.
            TreeNode tn = Tree.Nodes.Add(baseobject.GetName());
            tn.Tag = baseobject;
            tn.EnsureVisible();
            baseobject.ConfigureTree(this, tn);
            return tn;
        }

        public TreeNode AddObject(IBaseObject baseobject, TreeNode ParentNode)
        {
            TreeNode tn = ParentNode.Nodes.Add(baseobject.GetName());
            tn.Tag = baseobject;
            tn.EnsureVisible();
            baseobject.ConfigureTree(this, tn);
            return tn;
        }

        /// <summary>
        /// Picks the node to select after a delete: the next sibling, else the parent, else null
        /// for a last root. It must run before the node is removed, since a removed node has no
        /// sibling or parent.
        /// </summary>
        TreeNode GetNextTreeNode()
        {
            TreeNode tn;
            
            if((tn = this.treenode.NextNode)==null)
            {
                tn = this.treenode.Parent;
            }
            return tn;
        }

        internal IBaseControl Control
        {
            set
            {
                this.control = value;
            }
        }

        private void OnTreeViewSelectionChanged(object sender, TreeViewEventArgs e)
        {
            // The node is cached even when its tag is not an IBaseObject; the toolbar handler then
            // does nothing because baseobject is null.
            this.treenode = e.Node;      
            if(e.Node.Tag is IBaseObject)
            {
                IBaseObject ibo = (IBaseObject)e.Node.Tag;

                // Lose Focus of previous object
                if( this.baseobject != null && this.baseobject != ibo)
                {
                    // TreeLostFocus goes to the previous object before the new one gets
                    // TreeGetFocus below, and clearing the cache makes the check further down
                    // true.
                    this.baseobject.TreeLostFocus();
                    this.baseobject = null;
                }
                                               
                if(ibo != null)
                {
                    this.Copy3.Enabled   = ibo.CanCopy();
                    this.Delete3.Enabled = ibo.CanDelete();
                    // Cut needs both copy and delete. Paste is judged against the clipboard at
                    // selection time and is not checked again after a later Copy until the
                    // selection changes.
                    this.Cut3.Enabled = (ibo.CanCopy() && ibo.CanDelete());
                    this.Paste3.Enabled  = ibo.CanPaste(this.Clipboard);
                    this.Insert.Visible = ibo.UsesInsert();
                    
                    if(ibo.CanReorder())
                    {
                        this.Reorder4.Visible = true;
                        this.Reorder2.Visible = true;
                        this.Reorder4.Enabled = ibo.CanReorderDown();
                        this.Reorder2.Enabled = ibo.CanReorderUp();
                    }
                    else
                    {
                        this.Reorder4.Visible = false;
                        this.Reorder2.Visible = false;
                    }

                    // Selecting the same object again skips TreeGetFocus and leaves the grid as it
                    // is.
                    if(this.baseobject != ibo)
                    {
                        this.baseobject = ibo;
                        this.baseobject.TreeGetFocus();
                        this.PropertyGrid1.SelectedObject = this.baseobject;
                    }
                }
            }
            else
            {
                if(this.baseobject != null)
                {
                    this.baseobject.TreeLostFocus();
                    this.baseobject = null;
                }
               
                this.Copy3.Enabled = false;
                this.Delete3.Enabled = false;
                this.Cut3.Enabled = false;
                this.Paste3.Enabled = false;
                this.Insert.Visible = false;
                this.Reorder4.Visible = false;
                this.Reorder2.Visible    = false;
                // Tags of other types still go to the grid for editing, but every tree command is
                // disabled or hidden.
                this.PropertyGrid1.SelectedObject = e.Node.Tag;
            }
        }

        private void OnTreeToolBarButtonClicked(object sender, ToolBarButtonClickEventArgs e)
        {
            // Commands need a selected node whose tag is an IBaseObject.
            if(this.treenode == null || this.baseobject == null)
                return;

	        // Dispatch matches the button's ToolTipText, so renaming a tooltip in
	        // InitializeComponent stops that command from working.
	        switch(e.Button.ToolTipText)
            {
                case "Copy":
                {
                    this.Clipboard = this.baseobject;
                    break;
                }
                case "Cut":
                {
                    this.Clipboard = this.baseobject;
                    // The node is removed only when the object returns true; on false the
                    // clipboard still holds the object and the node stays.
                    if(this.baseobject.TreeRemove())
                    {
                        this.treenode.Remove();
                        this.treenode = null;
                        this.baseobject = null;
                    }
                    break;
                }
                case "Delete":
                {
                    // The fallback node is found first because GetNextTreeNode cannot work from a
                    // removed node.
                    TreeNode tn = GetNextTreeNode();
                    if(this.baseobject.TreeRemove())
                    {
                        this.treenode.Remove();
                        this.treenode = tn;
                        // A neighbour whose tag is not an IBaseObject leaves no cached object.
                        this.baseobject = (tn == null)? null:tn.Tag as IBaseObject;
                    }
                    break;
                }
                case "Rename":
                {
                    this.treenode.BeginEdit();
                    break;
                }
                case "Paste":
                {
                    // Adding any resulting nodes is left to the object; this handler does not
                    // touch the tree.
                    this.baseobject.TreePaste(this.Clipboard);
                    break;
                }
                case "Insert New":
                {
                    this.baseobject.TreeInsertNew();
                    break;
                }
                case "Reorder Up":   
                {
                    this.baseobject.TreeReorderUp();
                    break;
                }
                case "Reorder Down":  
                {
                    this.baseobject.TreeReorderDown();
                    break;
                }
           }
        }


        private void OnDlgCancel(object sender, System.EventArgs e)
        {
            // Cancel is hidden and, like OK, only closes the dialog; nothing edited in the grid is
            // undone here.
            Close();
        }

        private void OnDlgOK(object sender, System.EventArgs e)
        {
            Close();       
        }

        private void Reset_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception from resetting the property is swallowed.
                this.PropertyGrid1.ResetSelectedProperty();
            }
            catch
            {
            }
        }

        private void Tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label is null when the edit was cancelled, so nothing is renamed.
            if( e.Label == null) return;
    
            try
            {
                // A tag that is not an IBaseObject, or a failing PutName, throws before CancelEdit
                // is set, so the empty catch lets the typed text stay on the node.
                IBaseObject ibo = (IBaseObject)e.Node.Tag;
    
                // Change the name on on the device.
                ibo.PutName(e.Label);
    
                // Stop editing without changing the node's text. 
                e.CancelEdit = true;
    
                // Read back the name as stored by the object
                e.Node.Text = ibo.GetName();                    
            }
            catch{}
        }
	}
}
