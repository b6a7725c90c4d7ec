using System;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Tool window showing the scene as a tree of groups, scene objects and instances. Choosing a
    /// node selects its object in the engine; the tree is rebuilt when the scene changes.
    /// </summary>
    public class SceneTreeDialog : Form
    {
        private ViewerGUIMainForm TheParentForm;

        // The object selected from the tree, deselected again when another node is chosen; a rebuild
        // takes it again from the engine's selection
        private object _selectedObject = null;

        private System.Windows.Forms.TreeView treeView_Scene;

        public SceneTreeDialog(ViewerGUIMainForm parent)
        {
            TheParentForm = parent;

            InitializeComponent();

            this.treeView_Scene.AfterSelect += new TreeViewEventHandler(treeView_Scene_AfterSelect);
            this.VisibleChanged += new EventHandler(SceneTreeDialog_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(SceneTreeDialog_FormClosing);
        }

        /// <summary>
        /// SceneTreeDialog::onEngineEvent(/string/)
        ///
        /// Engine events:
        /// - SCENE_CHANGED
        /// </summary>
        public void onEngineEvent(String eventTypeStr)
        {
            if (eventTypeStr.Equals("SCENE_CHANGED"))
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Fills the tree from the root group of the scene database. The handler is read from the
        /// parent each time, because the dialog is created before the parent has one wired.
        /// </summary>
        public void Rebuild()
        {
            if (TheParentForm == null)
                return;
            SceneHandlerDotNET sceneHandlerDotNET = TheParentForm._sceneHandlerDotNET;
            _selectedObject = null;

            treeView_Scene.BeginUpdate();
            treeView_Scene.Nodes.Clear();

            if (sceneHandlerDotNET != null)
            {
                DatabaseDotNET theDatabase = sceneHandlerDotNET.getDatabase();
                if (theDatabase != null)
                {
                    GroupDotNET rootGroup = theDatabase.getOrCreateRootGroup();
                    if (rootGroup != null)
                    {
                        TreeNode rootNode = new TreeNode("Scene");
                        rootNode.Tag = rootGroup;
                        addChildren(rootNode, rootGroup);
                        treeView_Scene.Nodes.Add(rootNode);
                        rootNode.Expand();
                    }
                }
            }

            treeView_Scene.EndUpdate();
        }

        private void addChildren(TreeNode parentNode, GroupDotNET group)
        {
            for (int i = 0; i < group.getNumberOfChildren(); i++)
            {
                if (group.isChildGroupAt(i))
                {
                    GroupDotNET childGroup = group.getChildAsGroupAt(i);
                    TreeNode node = new TreeNode("Group " + childGroup.getUniqueId().ToString());
                    node.Tag = childGroup;
                    if (childGroup.isSelected()) _selectedObject = childGroup;
                    addChildren(node, childGroup);
                    parentNode.Nodes.Add(node);
                }
                else if (group.isChildInstanceAt(i))
                {
                    InstanceDotNET childInstance = group.getChildAsInstanceAt(i);
                    TreeNode node = new TreeNode(childInstance.getName());
                    node.Tag = childInstance;
                    if (childInstance.isSelected()) _selectedObject = childInstance;
                    // An instance of a group shows the prototype's content below it
                    if (childInstance.isInstanceGroup())
                    {
                        addChildren(node, childInstance.getInstanceAsGroup());
                    }
                    parentNode.Nodes.Add(node);
                }
                else if (group.isChildSceneObjectAt(i))
                {
                    SceneObjectDotNET childSceneObject = group.getChildAsSceneObjectAt(i);
                    TreeNode node = new TreeNode(childSceneObject.getName());
                    node.Tag = childSceneObject;
                    if (childSceneObject.isSelected()) _selectedObject = childSceneObject;
                    parentNode.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// The previous choice is deselected first, so the tree selects one object at a time.
        /// </summary>
        private void treeView_Scene_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            setAsSelected(_selectedObject, false);
            _selectedObject = e.Node.Tag;
            setAsSelected(_selectedObject, true);
        }

        private void setAsSelected(object theObject, bool isSelected)
        {
            if (theObject is GroupDotNET)
            {
                ((GroupDotNET)theObject).setAsSelected(isSelected);
            }
            else if (theObject is InstanceDotNET)
            {
                ((InstanceDotNET)theObject).setAsSelected(isSelected);
            }
            else if (theObject is SceneObjectDotNET)
            {
                ((SceneObjectDotNET)theObject).setAsSelected(isSelected);
            }
        }

        private void SceneTreeDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Closing by the user only hides the window so it can be shown again.
        /// </summary>
        private void SceneTreeDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void InitializeComponent()
        {
            this.treeView_Scene = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeView_Scene
            // 
            this.treeView_Scene.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeView_Scene.HideSelection = false;
            this.treeView_Scene.Location = new System.Drawing.Point(8, 8);
            this.treeView_Scene.Name = "treeView_Scene";
            this.treeView_Scene.Size = new System.Drawing.Size(354, 379);
            this.treeView_Scene.TabIndex = 0;
            // 
            // SceneTreeDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 397);
            this.Controls.Add(this.treeView_Scene);
            this.Name = "SceneTreeDialog";
            this.Text = "Scene Tree";
            this.ResumeLayout(false);
        }
    }
}
