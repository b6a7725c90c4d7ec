namespace ViewerGUIDotNet
{
    partial class CollaborationUsersDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_ElementType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_PropertySet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_DataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Operator = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Reference = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Action = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Color = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Column_Transparency = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.button_AddRow = new System.Windows.Forms.Button();
            this.button_DeleteRow = new System.Windows.Forms.Button();
            this.button_MoveUp = new System.Windows.Forms.Button();
            this.button_MoveDown = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Refresh = new System.Windows.Forms.Button();
            this.label_LinkName = new System.Windows.Forms.Label();
            this.comboBox_LinkNameOperator = new System.Windows.Forms.ComboBox();
            this.textBox_LinkNameReference = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_ElementType,
            this.Column_PropertySet,
            this.Column_Property,
            this.Column_DataType,
            this.Column_Operator,
            this.Column_Reference,
            this.Column_Action,
            this.Column_Color,
            this.Column_Transparency});
            this.dataGridView1.Location = new System.Drawing.Point(12, 36);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(885, 184);
            this.dataGridView1.TabIndex = 0;
            // 
            // Column_ElementType
            // 
            this.Column_ElementType.FillWeight = 40F;
            this.Column_ElementType.HeaderText = "Element Type";
            this.Column_ElementType.Name = "Column_ElementType";
            this.Column_ElementType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_PropertySet
            // 
            this.Column_PropertySet.FillWeight = 50F;
            this.Column_PropertySet.HeaderText = "Property Set";
            this.Column_PropertySet.Name = "Column_PropertySet";
            this.Column_PropertySet.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_Property
            // 
            this.Column_Property.FillWeight = 50F;
            this.Column_Property.HeaderText = "Property";
            this.Column_Property.Name = "Column_Property";
            this.Column_Property.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_DataType
            // 
            this.Column_DataType.FillWeight = 30F;
            this.Column_DataType.HeaderText = "DataType";
            this.Column_DataType.Items.AddRange(new object[] {
            "ANY",
            "BOOL",
            "INT",
            "FLOAT",
            "STRING"});
            this.Column_DataType.Name = "Column_DataType";
            // 
            // Column_Operator
            // 
            this.Column_Operator.FillWeight = 40F;
            this.Column_Operator.HeaderText = "Operator";
            this.Column_Operator.Items.AddRange(new object[] {
            "ANY",
            "EQUAL_TO",
            "NOT_EQUAL_TO",
            "LESS_THAN",
            "GREATER_THAN",
            "BEGINS_WITH",
            "CONTAINS"});
            this.Column_Operator.Name = "Column_Operator";
            // 
            // Column_Reference
            // 
            this.Column_Reference.FillWeight = 50F;
            this.Column_Reference.HeaderText = "Reference";
            this.Column_Reference.Name = "Column_Reference";
            this.Column_Reference.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_Action
            // 
            this.Column_Action.FillWeight = 45F;
            this.Column_Action.HeaderText = "Action";
            this.Column_Action.Items.AddRange(new object[] {
            "HIDE",
            "SHOW",
            "SET_COLOR",
            "SET_TRANSPARENT"});
            this.Column_Action.Name = "Column_Action";
            // 
            // Column_Color
            // 
            this.Column_Color.FillWeight = 20F;
            this.Column_Color.HeaderText = "Color";
            this.Column_Color.Name = "Column_Color";
            // 
            // Column_Transparency
            // 
            this.Column_Transparency.FillWeight = 20F;
            this.Column_Transparency.HeaderText = "Transp.";
            this.Column_Transparency.Items.AddRange(new object[] {
            "0 %",
            "20 %",
            "40 %",
            "60 %",
            "80 %"});
            this.Column_Transparency.Name = "Column_Transparency";
            // 
            // button_AddRow
            // 
            this.button_AddRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_AddRow.Location = new System.Drawing.Point(12, 226);
            this.button_AddRow.Name = "button_AddRow";
            this.button_AddRow.Size = new System.Drawing.Size(100, 27);
            this.button_AddRow.TabIndex = 1;
            this.button_AddRow.Text = "Add row";
            this.button_AddRow.UseVisualStyleBackColor = true;
            // 
            // button_DeleteRow
            // 
            this.button_DeleteRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_DeleteRow.Location = new System.Drawing.Point(118, 226);
            this.button_DeleteRow.Name = "button_DeleteRow";
            this.button_DeleteRow.Size = new System.Drawing.Size(100, 27);
            this.button_DeleteRow.TabIndex = 2;
            this.button_DeleteRow.Text = "Delete row";
            this.button_DeleteRow.UseVisualStyleBackColor = true;
            // 
            // button_MoveUp
            // 
            this.button_MoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_MoveUp.Location = new System.Drawing.Point(224, 226);
            this.button_MoveUp.Name = "button_MoveUp";
            this.button_MoveUp.Size = new System.Drawing.Size(100, 27);
            this.button_MoveUp.TabIndex = 3;
            this.button_MoveUp.Text = "Move up";
            this.button_MoveUp.UseVisualStyleBackColor = true;
            // 
            // button_MoveDown
            // 
            this.button_MoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_MoveDown.Location = new System.Drawing.Point(330, 226);
            this.button_MoveDown.Name = "button_MoveDown";
            this.button_MoveDown.Size = new System.Drawing.Size(100, 27);
            this.button_MoveDown.TabIndex = 4;
            this.button_MoveDown.Text = "Move down";
            this.button_MoveDown.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(822, 226);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 27);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // button_Refresh
            // 
            this.button_Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Refresh.Location = new System.Drawing.Point(741, 226);
            this.button_Refresh.Name = "button_Refresh";
            this.button_Refresh.Size = new System.Drawing.Size(75, 27);
            this.button_Refresh.TabIndex = 6;
            this.button_Refresh.Text = "Refresh";
            this.button_Refresh.UseVisualStyleBackColor = true;
            // 
            // label_LinkName
            // 
            this.label_LinkName.AutoSize = true;
            this.label_LinkName.Location = new System.Drawing.Point(12, 9);
            this.label_LinkName.Name = "label_LinkName";
            this.label_LinkName.Size = new System.Drawing.Size(157, 17);
            this.label_LinkName.TabIndex = 7;
            this.label_LinkName.Text = "Link name (sub-model):";
            // 
            // comboBox_LinkNameOperator
            // 
            this.comboBox_LinkNameOperator.FormattingEnabled = true;
            this.comboBox_LinkNameOperator.Items.AddRange(new object[] {
            "ANY",
            "EQUAL_TO",
            "NOT_EQUAL_TO",
            "BEGINS_WITH",
            "CONTAINS"});
            this.comboBox_LinkNameOperator.Location = new System.Drawing.Point(175, 6);
            this.comboBox_LinkNameOperator.Name = "comboBox_LinkNameOperator";
            this.comboBox_LinkNameOperator.Size = new System.Drawing.Size(140, 24);
            this.comboBox_LinkNameOperator.TabIndex = 8;
            // 
            // textBox_LinkNameReference
            // 
            this.textBox_LinkNameReference.Location = new System.Drawing.Point(321, 6);
            this.textBox_LinkNameReference.Name = "textBox_LinkNameReference";
            this.textBox_LinkNameReference.Size = new System.Drawing.Size(250, 22);
            this.textBox_LinkNameReference.TabIndex = 9;
            // 
            // CollaborationUsersDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(909, 265);
            this.Controls.Add(this.textBox_LinkNameReference);
            this.Controls.Add(this.comboBox_LinkNameOperator);
            this.Controls.Add(this.label_LinkName);
            this.Controls.Add(this.button_Refresh);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_MoveDown);
            this.Controls.Add(this.button_MoveUp);
            this.Controls.Add(this.button_DeleteRow);
            this.Controls.Add(this.button_AddRow);
            this.Controls.Add(this.dataGridView1);
            this.Name = "ColorCodingSetDialog";
            this.Text = "Color Coding Set";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
