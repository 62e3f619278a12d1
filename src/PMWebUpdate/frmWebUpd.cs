/*
 * An empty Windows Forms form with no members beyond those Form inherits.
 */
using System.Windows.Forms;

namespace PMWebUpdate
{
	public class frmWebUpd : Form
	{
	}
}
