partial class AboutDialog
{
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows フォーム デザイナで生成されたコード

    private System.Windows.Forms.Button m_Button_Cancel;

    private System.Windows.Forms.Label m_Label_1;
    private System.Windows.Forms.Label m_Label_2;
    private System.Windows.Forms.Label m_Label_Val_1;
    private System.Windows.Forms.Label m_Label_Val_2;
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        this.m_Button_Cancel = new System.Windows.Forms.Button();
        this.m_Label_1 = new System.Windows.Forms.Label();
        this.m_Label_2 = new System.Windows.Forms.Label();
        this.m_Label_Val_1 = new System.Windows.Forms.Label();
        this.m_Label_Val_2 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // m_Button_Cancel
        // 
        this.m_Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_Button_Cancel.Location = new System.Drawing.Point(163, 114);
        this.m_Button_Cancel.Name = "m_Button_Cancel";
        this.m_Button_Cancel.Size = new System.Drawing.Size(75, 23);
        this.m_Button_Cancel.TabIndex = 16;
        this.m_Button_Cancel.Text = "OK";
        this.m_Button_Cancel.UseVisualStyleBackColor = true;
        this.m_Button_Cancel.Click += new System.EventHandler(this.Button_Cancel_Click);
        // 
        // m_Label_1
        // 
        this.m_Label_1.AutoSize = true;
        this.m_Label_1.Location = new System.Drawing.Point(33, 70);
        this.m_Label_1.Name = "m_Label_1";
        this.m_Label_1.Size = new System.Drawing.Size(87, 13);
        this.m_Label_1.TabIndex = 17;
        this.m_Label_1.Text = "エラー内容   ：";
        // 
        // m_Label_2
        // 
        this.m_Label_2.AutoSize = true;
        this.m_Label_2.Location = new System.Drawing.Point(132, 70);
        this.m_Label_2.Name = "m_Label_2";
        this.m_Label_2.Size = new System.Drawing.Size(272, 13);
        this.m_Label_2.TabIndex = 18;
        this.m_Label_2.Text = "ファイルのアクセス権が適切ではありません。・・・・・";
        // 
        // m_Label_Val_1
        // 
        this.m_Label_Val_1.AutoSize = true;
        this.m_Label_Val_1.Location = new System.Drawing.Point(33, 21);
        this.m_Label_Val_1.Name = "m_Label_Val_1";
        this.m_Label_Val_1.Size = new System.Drawing.Size(53, 13);
        this.m_Label_Val_1.TabIndex = 19;
        this.m_Label_Val_1.Text = "実行場所";
        // 
        // m_Label_Val_2
        // 
        this.m_Label_Val_2.AutoSize = true;
        this.m_Label_Val_2.Location = new System.Drawing.Point(132, 21);
        this.m_Label_Val_2.Name = "m_Label_Val_2";
        this.m_Label_Val_2.Size = new System.Drawing.Size(202, 39);
        this.m_Label_Val_2.TabIndex = 20;
        this.m_Label_Val_2.Text = "abcdefghijiklmnopqrstuvwxyz\r\nhjiklmnopqrstuvwxyz\r\nABCDEFGHIJIKLMNOPQRSTUVWXYZ";
        // 
        // AboutDialog
        // 
        this.AcceptButton = this.m_Button_Cancel;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.m_Button_Cancel;
        this.ClientSize = new System.Drawing.Size(420, 167);
        this.Controls.Add(this.m_Label_Val_2);
        this.Controls.Add(this.m_Label_Val_1);
        this.Controls.Add(this.m_Label_2);
        this.Controls.Add(this.m_Label_1);
        this.Controls.Add(this.m_Button_Cancel);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmMsg";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.Text = "frmMsg";
        this.TopMost = true;
        this.Load += new System.EventHandler(this.configconect_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}
