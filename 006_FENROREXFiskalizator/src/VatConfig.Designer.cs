namespace FENROREX.Fiskalizator
{
    partial class VatConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle columnHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnRemoveVat = new System.Windows.Forms.Button();
            this.btnAddVat = new System.Windows.Forms.Button();
            this.vatDataGrid = new System.Windows.Forms.DataGridView();
            this.colVatRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSymbol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vatRateRowViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btnRemoveSymbolless = new System.Windows.Forms.Button();
            this.btnAddExempt = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.vatDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vatRateRowViewBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // btnRemoveVat
            // 
            this.btnRemoveVat.Location = new System.Drawing.Point(191, 235);
            this.btnRemoveVat.Name = "btnRemoveVat";
            this.btnRemoveVat.Size = new System.Drawing.Size(160, 28);
            this.btnRemoveVat.TabIndex = 5;
            this.btnRemoveVat.Tag = "UsunZaznaczoneStawkiVAT";
            this.btnRemoveVat.Text = "Usuń zaznaczone stawki VAT";
            this.btnRemoveVat.UseVisualStyleBackColor = true;
            this.btnRemoveVat.Click += new System.EventHandler(this.btnRemoveVat_Click);
            // 
            // btnAddVat
            // 
            this.btnAddVat.Location = new System.Drawing.Point(18, 201);
            this.btnAddVat.Name = "btnAddVat";
            this.btnAddVat.Size = new System.Drawing.Size(160, 28);
            this.btnAddVat.TabIndex = 4;
            this.btnAddVat.Tag = "DodajStawkeVat";
            this.btnAddVat.Text = "Dodaj stawkę VAT";
            this.btnAddVat.UseVisualStyleBackColor = true;
            this.btnAddVat.Click += new System.EventHandler(this.btnAddVat_Click);
            // 
            // vatDataGrid
            // 
            columnHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = System.Drawing.SystemColors.Control;
            columnHeadersStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            columnHeadersStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.vatDataGrid.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.vatDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.vatDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colVatRate,
            this.colSymbol});
            defaultStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultStyle.BackColor = System.Drawing.SystemColors.Window;
            defaultStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            defaultStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            defaultStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.vatDataGrid.DefaultCellStyle = defaultStyle;
            this.vatDataGrid.Location = new System.Drawing.Point(18, 3);
            this.vatDataGrid.Name = "vatDataGrid";
            rowHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = System.Drawing.SystemColors.Control;
            rowHeadersStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            rowHeadersStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.vatDataGrid.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.vatDataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.vatDataGrid.Size = new System.Drawing.Size(333, 183);
            this.vatDataGrid.TabIndex = 3;
            this.vatDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.vatDataGrid_CellValueChanged);
            this.vatDataGrid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.vatDataGrid_KeyPress);
            // 
            // colVatRate
            // 
            this.colVatRate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colVatRate.HeaderText = "Stawka VAT";
            this.colVatRate.Tag = "StawkaVAT";
            this.colVatRate.Name = "colVatRate";
            // 
            // colSymbol
            // 
            this.colSymbol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colSymbol.HeaderText = "Symbol stawki VAT";
            this.colSymbol.Tag = "SymbolStawkiVAT";
            this.colSymbol.Name = "colSymbol";
            // 
            // btnRemoveSymbolless
            // 
            this.btnRemoveSymbolless.Location = new System.Drawing.Point(18, 235);
            this.btnRemoveSymbolless.Name = "btnRemoveSymbolless";
            this.btnRemoveSymbolless.Size = new System.Drawing.Size(160, 28);
            this.btnRemoveSymbolless.TabIndex = 6;
            this.btnRemoveSymbolless.Tag = "UsunStawkiVATBezSymboli";
            this.btnRemoveSymbolless.Text = "Usuń stawki VAT bez symboli";
            this.btnRemoveSymbolless.UseVisualStyleBackColor = true;
            this.btnRemoveSymbolless.Click += new System.EventHandler(this.btnRemoveSymbolless_Click);
            // 
            // btnAddExempt
            // 
            this.btnAddExempt.Location = new System.Drawing.Point(191, 201);
            this.btnAddExempt.Name = "btnAddExempt";
            this.btnAddExempt.Size = new System.Drawing.Size(160, 28);
            this.btnAddExempt.TabIndex = 7;
            this.btnAddExempt.Tag = "DodajStawkeZw";
            this.btnAddExempt.Text = "Dodaj  stawkę \"zw\"";
            this.btnAddExempt.UseVisualStyleBackColor = true;
            this.btnAddExempt.Click += new System.EventHandler(this.btnAddExempt_Click);
            // 
            // VatConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnAddExempt);
            this.Controls.Add(this.btnRemoveSymbolless);
            this.Controls.Add(this.btnRemoveVat);
            this.Controls.Add(this.btnAddVat);
            this.Controls.Add(this.vatDataGrid);
            this.Name = "VatConfig";
            this.Size = new System.Drawing.Size(374, 271);
            ((System.ComponentModel.ISupportInitialize)(this.vatDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vatRateRowViewBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnRemoveVat;
        private System.Windows.Forms.Button btnAddVat;
        private System.Windows.Forms.DataGridView vatDataGrid;
        private System.Windows.Forms.Button btnRemoveSymbolless;
        private System.Windows.Forms.Button btnAddExempt;
        private System.Windows.Forms.DataGridViewTextBoxColumn symbolDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rateDataGridViewTextBoxColumn;
        private System.Windows.Forms.BindingSource vatRateRowViewBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn colVatRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSymbol;
    }
}
