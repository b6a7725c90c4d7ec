/*
 * Plain holder linking a tree node to its prototype and instance; all three start null and each
 * setter only stores its argument, so any of them may stay null.
 */
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
	public class TreeNodeTagObject
	{
		public PrototypeDotNET _prototype;
		public InstanceDotNET _instance;
		public TreeNode _treeNode;

		public TreeNodeTagObject()
		{
			this._prototype = null;
			this._instance = null;
			this._treeNode = null;
		}

		public void setPrototype(PrototypeDotNET prototype)
		{
			this._prototype = prototype;
			return;
		}

		public void setInstance(InstanceDotNET instance)
		{
			this._instance = instance;
			return;
		}

		public void setTreeNode(TreeNode treeNode)
		{
			this._treeNode = treeNode;
			return;
		}
	}
}
