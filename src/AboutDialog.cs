/*
 * Centers the designer-built dialog, retitles it, blanks one message label, and closes it from its
 * OK button, which Enter and Esc also press.
 */
using System;
using System.Windows.Forms;
using System.Media;

public partial class AboutDialog : Form
{
    public AboutDialog()
    {
        InitializeComponent();
        CenterToScreen();
        this.Text = "DEpL";

        m_Label_2.Text = "　";
    }

    private void Button_Cancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void configconect_Load(object sender, EventArgs e)
    {

    }
}
