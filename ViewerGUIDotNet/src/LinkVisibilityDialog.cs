using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet {
/// <summary>
/// This dialog displays a tree structure of the links within a loaded database.
/// 
/// You can make links visible or invisible using checkboxes in the tree.  This can
/// be done on a per link prototype basis, or all of the instances (individual links).
/// 
/// You can modify material properties such as color by opening up the context menu.
/// 
/// To allow us to have multiple classes that implement the Tree, we need each item
/// in the tree to be typeless, and then cast that item to an expected class.  THe
/// TreeNodeTagObject class is used for this.
/// </summary>
public partial class LinkVisibilityDialog : Form
{
	/// <summary>
	/// Every visibility, colour, camera, delete and collision call goes through this handler; the
	/// dialog keeps no scene state of its own beyond the tree.
	/// </summary>
	private daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
	private ContextMenu _mnuContextMenu;

	/// <summary>
	/// The handler must be set before buildTree runs, since buildTree reads its database straight
	/// away.
	/// </summary>
	public
	LinkVisibilityDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
	{
		_sceneHandlerDotNET = theSceneHandler;
		InitializeComponent();

		// The buttons get their handlers here, outside InitializeComponent, so the designer code
		// holds only layout.
		button_OK.Click += new EventHandler(OKButton_Click);
		button_Cancel.Click += new EventHandler(CancelButton_Click);
		button_RandMat.Click += new EventHandler(RandMatButton_Click);

		// adds each link prototype that has instances
		//
		buildTree();

		// create a context menu with right click options
		//
		AddContextMenuAndItems();

		// add a callback for the checkbox click
		// 
		treeView1.AfterCheck += new TreeViewEventHandler(node_AfterCheck);
		
		// need to use the mouse up in order to display the context menu
		// 
		treeView1.MouseUp += new MouseEventHandler(treeView1_MouseUp);
	}

	/// <summary>
	/// This builds the right-click menu once per dialog. Every item acts on treeView1.SelectedNode,
	/// which the MouseUp handler sets before showing the menu.
	/// </summary>
	public
	void
	AddContextMenuAndItems()
	{
		_mnuContextMenu = new System.Windows.Forms.ContextMenu();
		MenuItem mnuItemColor = new MenuItem();
		mnuItemColor.Text = "&Override Color...";

		MenuItem remove_color = new MenuItem();
		remove_color.Text = "&Remove Override Color...";

		MenuItem mnuItemGoTo = new MenuItem();
		mnuItemGoTo.Text = "&Go to (zoom to)...";

		MenuItem mnuItemGenerateCollisionMesh = new MenuItem();
		mnuItemGenerateCollisionMesh.Text = "&Generate Collision Meshes";

		MenuItem mnuItemDelete = new MenuItem();
		mnuItemDelete.Text = "&Delete";

		// add the items onto the menu
		//
		_mnuContextMenu.MenuItems.Add(mnuItemColor);
		_mnuContextMenu.MenuItems.Add(remove_color);
		_mnuContextMenu.MenuItems.Add(mnuItemGoTo);
		_mnuContextMenu.MenuItems.Add(mnuItemGenerateCollisionMesh);
		_mnuContextMenu.MenuItems.Add(mnuItemDelete);

		// callbacks for when those menu items are clicked
		//
		mnuItemColor.Click += new System.EventHandler(mnuItemColor_Click);
		remove_color.Click += new System.EventHandler(mnuItemRemoveColor_Click);
		mnuItemGoTo.Click += new System.EventHandler(mnuItemGoTo_Click);
		mnuItemGenerateCollisionMesh.Click += new System.EventHandler(mnuItemCollision_Click);
		mnuItemDelete.Click += new System.EventHandler(mnuItemDelete_Click);
	}

	/// <summary>
	/// This fills the tree with fixed sample nodes that carry no tag object, so the menu actions
	/// and the visibility handler would ignore all of them.
	/// </summary>
	void addSomeNodes()
	{
		treeView1.BeginUpdate();
		treeView1.Nodes.Clear();
		treeView1.Nodes.Add(new TreeNode("First Prototype"));
		treeView1.Nodes.Add(new TreeNode("Second Prototype"));

		TreeNode trNode = new TreeNode("Third Prototype");
		trNode.Checked = true;

		treeView1.Nodes.Add(trNode);
		treeView1.Nodes[0].Nodes.Add(new TreeNode("First Prototype - First Child"));
		treeView1.Nodes[0].Nodes.Add(new TreeNode("First Prototype - Second Child"));
		treeView1.Nodes[0].Nodes.Add(new TreeNode("First Prototype - Third Child"));

		treeView1.EndUpdate();
	}

	/// <summary>
	/// This rebuilds the whole tree from the database. Only link and model prototypes with at least
	/// one instance get a root node. A link prototype gets one child per instance. A model
	/// prototype gets no children.
	/// </summary>
	void buildTree()
	{
		treeView1.BeginUpdate();
		treeView1.Nodes.Clear();

		daltaRio.DatabaseDotNET db = _sceneHandlerDotNET.getDatabase();
		int numPrototypes = db.getNumberOfPrototypes();

		for ( int i = 0 ; i < numPrototypes ; i++ )
		{
			if ( db.getPrototypeAt(i).isLinkPrototype() || db.getPrototypeAt(i).isModelPrototype() )
			{
				daltaRio.PrototypeDotNET p = db.getPrototypeAt(i);
				int numInstances = p.getNumberOfInstanceReferences();

				// only add tree nodes if that prototype may actually have instances
				//
				if ( numInstances >= 1 )
				{
					// this is the CheckBox in the tree
					//
					TreeNode trNode = new TreeNode(p.getName());

					// the root node is the actual prototype
					// 
					TreeNodeTagObject tnto = new TreeNodeTagObject();
					tnto.setPrototype(p);
					tnto.setTreeNode(trNode);
					trNode.Tag = tnto;
					bool atLeastOneInstanceVisible = false;

					// For link prototypes the root tag keeps a null instance, so the menu handlers
					// treat the root as the prototype. Each child tag carries exactly one
					// instance.
					if ( p.isLinkPrototype() )
					{
						// each link instance is a child of the prototype
						//
						for ( int j = 0 ; j < p.getNumberOfInstanceReferences() ; j++ )
						{
							daltaRio.InstanceDotNET instance = p.getInstanceReferenceAt(j);
							TreeNode childNode = new TreeNode(instance.getName());

							TreeNodeTagObject tntoChild = new TreeNodeTagObject();
							tntoChild.setInstance(instance);
							tntoChild.setTreeNode(childNode);
							childNode.Tag = tntoChild;

							if ( instance.isVisible() )
							{
								childNode.Checked = true;
								atLeastOneInstanceVisible = true;
							}
							trNode.Nodes.Add(childNode);
						}
					}
					else
					{
						// for models only the prototype level has visibility
						// When we do this we are switching from prototype
						// based operations to instance
						//
						for ( int j = 0 ; j < p.getNumberOfInstanceReferences() ; j++ )
						{
							daltaRio.InstanceDotNET instance = p.getInstanceReferenceAt(j);
							tnto.setInstance(instance);

							if ( instance.isVisible() )
							{
								atLeastOneInstanceVisible = true;
							}
						}
					}

					// if at lease one then highlite this checkbox
					// 
					if ( atLeastOneInstanceVisible )
					{
						trNode.Checked = true;
					}

					// add completed tree
					//
					treeView1.Nodes.Add(trNode);
				} // if some instances
			} // link prototype
		} // prototypes

		treeView1.EndUpdate();
	}

	/// <summary>
	/// This pushes a check state down the whole subtree and sets the visibility of every tagged
	/// instance it meets. Setting node.Checked in code raises AfterCheck with
	/// TreeViewAction.Unknown, which node_AfterCheck ignores, so this does not recurse through the
	/// event.
	/// </summary>
	private
	void
	CheckAllChildNodes(
		TreeNode treeNode,
		bool nodeChecked)
	{
		foreach ( TreeNode node in treeNode.Nodes )
		{
			node.Checked = nodeChecked;
			TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;

			if ( tnto != null )
			{
				bool visible = nodeChecked;

				// A null instance is a prototype, while a non null instance is
				// not.  Null prototypes only occur on models such as STEP or RVM
				// where there is only visibility per prototype not instance.
				//
				daltaRio.InstanceDotNET instance = tnto._instance;

				if ( instance != null )
				{
					_sceneHandlerDotNET.setInstanceVisibleState(instance, visible);
				}
			}

			if ( node.Nodes.Count > 0 )
			{
				this.CheckAllChildNodes(node, nodeChecked);
			}
		}
	}

	//************************//
	//*** BEGIN CALLBACKS ****//
	//**********************//

	// right mouse button over the tree
	// 
	private
	void
	treeView1_MouseUp(
		object sender,
		MouseEventArgs e)
	{
		// Left clicks fall through, so checkbox toggling stays with the TreeView itself.
		if ( e.Button == System.Windows.Forms.MouseButtons.Right )
		{
			// Select the clicked node
			// 
			TreeNode curr_node = treeView1.GetNodeAt(e.Location);
			// A right click on empty space clears the selection and shows no menu, so the menu
			// never opens on a stale node.
			if ( curr_node == null )
			{
				treeView1.SelectedNode = null;
				return;
			}
			treeView1.SelectedNode = curr_node;
			_mnuContextMenu.Show(treeView1, e.Location);
		}
	}

	// NOTE: You must handle the use case of root nodes being clicked and
	// child nodes being clicked.
	//
	private
	void
	node_AfterCheck(
		object sender,
		TreeViewEventArgs e)
	{
		// Programmatic Checked changes report Unknown. Skipping them stops the feedback loop from
		// CheckAllChildNodes and the changes made during buildTree.
		if ( e.Action != TreeViewAction.Unknown )
		{
			// this is a root node parent (a prototype)

			if ( e.Node.Nodes.Count > 0 )
			{
				this.CheckAllChildNodes(e.Node, e.Node.Checked);
			}
			else
			{
				// this is a child node (a instance) 
				// 
				TreeNodeTagObject tnto = e.Node.Tag as TreeNodeTagObject;
				
				if ( tnto != null )
				{
					bool visible = e.Node.Checked;

					// A null instance is a prototype, while a non null instance is
					// not.  Null prototypes only occur on models such as STEP or RVM
					// where there is only visibility per prototype not instance.
					//
					daltaRio.InstanceDotNET instance = tnto._instance;
					daltaRio.PrototypeDotNET prototype = tnto._prototype;

					if ( prototype != null && prototype.isModelPrototype() )
					{
						for ( int j = 0 ; j < prototype.getNumberOfInstanceReferences() ; j++ )
						{
							_sceneHandlerDotNET.setInstanceVisibleState(prototype.getInstanceReferenceAt(j), visible);
						}
					}
					else if ( instance != null )
					{
						_sceneHandlerDotNET.setInstanceVisibleState(instance, visible);
					}
				}
			}
		}
	}

	/// <summary>
	/// Setting DialogResult on the button at this point does not set the form's result. Close then
	/// ends the dialog, so ShowDialog returns Cancel.
	/// </summary>
	private
	void
	OKButton_Click(
		object sender,
		EventArgs e)
	{
		button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
		Close();
	}

	private
	void
	CancelButton_Click(
		object sender,
		EventArgs e)
	{
		Close();
	}

	//************************//
	//*** BEGIN CALLBACKS ****//
	//**********************//

	private void mnuItemGoTo_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		// A null instance is a prototype, while a non null instance is
		// not.  Null prototypes only occur on models such as STEP or RVM
		// where there is only visibility per prototype not instance.
		//
		daltaRio.PrototypeDotNET prototype = null;
		daltaRio.InstanceDotNET instance = tnto._instance;

		// A link prototype root has no instance of its own. The camera goes to its first instance,
		// and if there is none, nothing happens.
		if ( instance == null )
		{
			// this is a prototype...
			//
			prototype = tnto._prototype;
			if ( prototype == null )
			{
				return;
			}
			if ( prototype.getNumberOfInstanceReferences() > 0 )
			{
				// zoom to the first instance
				//
				instance = prototype.getInstanceReferenceAt(0);
			}
		}
		if ( instance == null )
		{
			return;
		}
		_sceneHandlerDotNET.setCameraPositionTo(instance);
	}

	/// <summary>
	/// This handler is not attached to any menu item in AddContextMenuAndItems.
	/// </summary>
	private void mnuItemDisciplineId_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		daltaRio.PrototypeDotNET prototype = tnto._prototype;
		if ( prototype == null )
		{
			return;
		}

		LayerIdDialog lid = new LayerIdDialog(prototype);
		lid.ShowDialog();
	}

	/// <summary>
	/// Asks for confirmation first. A root with a null instance deletes the prototype with all its
	/// instances; otherwise only the tagged instance is deleted.
	/// </summary>
	private void mnuItemDelete_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		// A null instance is a prototype, while a non null instance is
		// not.  Null prototypes only occur on models such as STEP or RVM
		// where there is only visibility per prototype not instance.
		//
		bool aPrototypeIsSelected = false;
		daltaRio.PrototypeDotNET prototype = null;
		daltaRio.InstanceDotNET instance = tnto._instance;

		if ( instance == null )
		{
			// this is a prototype...
			//
			prototype = tnto._prototype;
			if ( prototype == null )
			{
				return;
			}
			aPrototypeIsSelected = true;
		}

		DialogResult res = MessageBox.Show("Are you sure you want to delete this Sub-Model?", "Confirm Delete Sub-Model", MessageBoxButtons.YesNo);

		if ( res == System.Windows.Forms.DialogResult.Yes )
		{
			if ( aPrototypeIsSelected )
			{
				// this will first delete all instances, and then delete the prototype
				// 
				_sceneHandlerDotNET.deletePrototypeAndInstances(prototype);
			}
			else
			{
				_sceneHandlerDotNET.deleteInstance(instance);
			}

			// rebuild the tree
			// 
			this.buildTree();

			// remove all that fluff
			// 
			GC.Collect();
		}
	}

	/// <summary>
	/// The option from the collision dialog goes to the scene handler unchanged. A prototype root
	/// covers the prototype and its link instances, while a child covers one instance.
	/// </summary>
	private void mnuItemCollision_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		LinkCollisionOptionsDialog dialog = new LinkCollisionOptionsDialog();
		dialog.StartPosition = FormStartPosition.CenterParent;

		if ( dialog.ShowDialog() == DialogResult.OK )
		{
			int option = dialog.getCollisionOption();

			// A null instance is a prototype, while a non null instance is
			// not.  Null prototypes only occur on models such as STEP or RVM
			// where there is only visibility per prototype not instance.
			//
			bool aPrototypeIsSelected = false;
			daltaRio.PrototypeDotNET prototype = null;
			daltaRio.InstanceDotNET instance = tnto._instance;

			if ( instance == null )
			{
				// this is a prototype...
				//
				prototype = tnto._prototype;
				if ( prototype == null )
				{
					return;
				}
				aPrototypeIsSelected = true;
			}

			// prototype is picked
			// 
			if ( aPrototypeIsSelected )
			{
				_sceneHandlerDotNET.generateCollisionMeshForPrototypeAndLinkInstances(prototype, option);
			}
			else
			{
				// an instance is picked
				// 
				_sceneHandlerDotNET.generateCollisionMeshForLinkInstance(instance, option);
			}
		}
		// The dialog is disposed only on this path. The early return for a null prototype inside
		// the OK branch skips it.
		dialog.Dispose();
	}

	/// <summary>
	/// The override colour is set per prototype, so using it on an instance node recolours every
	/// instance of that prototype. The colour bytes are scaled to 0..1, for example R=128 gives
	/// 128/255 ≈ 0.502. Alpha is always 1.
	/// </summary>
	private void mnuItemColor_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		daltaRio.PrototypeDotNET prototype = tnto._prototype;
		if ( prototype == null )
		{
			return;
		}

		ColorDialog myDialog = new ColorDialog();

		// Apply the override color if the user clicks OK 
		//
		myDialog.AllowFullOpen = true;
		if ( myDialog.ShowDialog() == DialogResult.OK )
		{
			float r = (float)myDialog.Color.R;
			float g = (float)myDialog.Color.G;
			float b = (float)myDialog.Color.B;

			float cr = r / 255.0F;
			float cg = g / 255.0F;
			float cb = b / 255.0F;
			float ca = 1.0F;

			_sceneHandlerDotNET.setOverrideColorOnPrototype(prototype, cr, cg, cb, ca);
		}
	}

	private void mnuItemRemoveColor_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		daltaRio.PrototypeDotNET prototype = tnto._prototype;
		if ( prototype == null )
		{
			return;
		}
		_sceneHandlerDotNET.removeOverrideColorOnPrototype(prototype);
	}

	/// <summary>
	/// This matches the Override Color menu action: it opens a colour picker and sets a prototype
	/// override rather than choosing a random colour.
	/// </summary>
	private void RandMatButton_Click(
		object sender,
		EventArgs e)
	{
		TreeNode node = treeView1.SelectedNode;
		if ( node == null )
		{
			return;
		}
		TreeNodeTagObject tnto = node.Tag as TreeNodeTagObject;
		if ( tnto == null )
		{
			return;
		}

		daltaRio.PrototypeDotNET prototype = tnto._prototype;
		if ( prototype == null )
		{
			return;
		}

		ColorDialog myDialog = new ColorDialog();

		// Apply the override color if the user clicks OK 
		//
		myDialog.AllowFullOpen = true;
		if ( myDialog.ShowDialog() == DialogResult.OK )
		{
			float r = (float)myDialog.Color.R;
			float g = (float)myDialog.Color.G;
			float b = (float)myDialog.Color.B;

			float cr = r / 255.0F;
			float cg = g / 255.0F;
			float cb = b / 255.0F;
			float ca = 1.0F;

			_sceneHandlerDotNET.setOverrideColorOnPrototype(prototype, cr, cg, cb, ca);
		}
	}
} // class
} // namespace
