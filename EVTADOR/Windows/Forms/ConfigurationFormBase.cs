using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// A settings dialog: a tree of categories and items on the left, the panel of the selected
	/// item on the right, OK and Cancel below. OK saves and closes only when the settings are valid.
	/// </summary>
	public abstract class ConfigurationFormBase : Form
	{
		/// <summary>
		/// The content area that holds the item panels.
		/// </summary>
		protected Panel defaultPanel;

		private readonly TreeView m_tree = new TreeView();
		private readonly Button m_okButton = new Button();
		private readonly Button m_cancelButton = new Button();

		protected ConfigurationFormBase()
		{
			defaultPanel = new Panel();
			defaultPanel.Name = "defaultPanel";
			defaultPanel.Dock = DockStyle.Fill;
			defaultPanel.Padding = new Padding(8, 8, 8, 0);

			m_tree.Dock = DockStyle.Left;
			m_tree.Width = 170;
			m_tree.HideSelection = false;
			m_tree.AfterSelect += (sender, e) => ShowItem(e.Node);

			m_okButton.Name = "okButton";
			m_okButton.Text = "OK";
			m_okButton.Bounds = new Rectangle(0, 8, 80, 26);
			m_okButton.Click += (sender, e) => OnOk();
			m_cancelButton.Name = "cancelButton";
			m_cancelButton.Text = "Cancel";
			m_cancelButton.Bounds = new Rectangle(88, 8, 80, 26);
			m_cancelButton.Click += (sender, e) =>
			{
				DialogResult = DialogResult.Cancel;
				Close();
			};

			// The buttons keep to the right edge of the bottom strip.
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 42;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Padding = new Padding(0, 6, 4, 0);
			buttons.Controls.Add(m_cancelButton);
			buttons.Controls.Add(m_okButton);

			// The fill panel comes first so that it is docked last, into the space left over.
			Controls.Add(defaultPanel);
			Controls.Add(m_tree);
			Controls.Add(buttons);

			CancelButton = m_cancelButton;
			Font = new Font("Tahoma", 8.25F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Tells whether the entered settings can be saved.
		/// </summary>
		protected abstract bool ValidateSettings();

		/// <summary>
		/// Saves the entered settings.
		/// </summary>
		protected abstract void SaveSettings();

		/// <summary>
		/// Adds a top-level category to the tree.
		/// </summary>
		protected TreeNode AddCategoryNode(string text)
		{
			return m_tree.Nodes.Add(text);
		}

		/// <summary>
		/// Adds an item under a category; its panel moves into the content area and shows when the
		/// item is selected.
		/// </summary>
		protected void AddConfigurationItemNode(TreeNode node, string text, Control panel)
		{
			TreeNode item = node.Nodes.Add(text);
			item.Tag = panel;
			if (panel is CaptionedPanel captionedPanel)
			{
				captionedPanel.CaptionText = text;
			}

			panel.Visible = false;
			panel.Dock = DockStyle.Fill;
			defaultPanel.Controls.Add(panel);
			node.Expand();
		}

		/// <summary>
		/// Selects the first item of the first category and shows its panel.
		/// </summary>
		protected void ShowFirstConfigurationItem()
		{
			if (m_tree.Nodes.Count > 0 && m_tree.Nodes[0].Nodes.Count > 0)
			{
				m_tree.SelectedNode = m_tree.Nodes[0].Nodes[0];
				ShowItem(m_tree.SelectedNode);
			}
		}

		private void ShowItem(TreeNode node)
		{
			// A category shows the panel of its first item.
			if (node.Tag == null && node.Nodes.Count > 0)
			{
				node = node.Nodes[0];
			}

			foreach (Control panel in defaultPanel.Controls)
			{
				panel.Visible = panel == node.Tag;
			}
		}

		private void OnOk()
		{
			if (ValidateSettings())
			{
				SaveSettings();
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
