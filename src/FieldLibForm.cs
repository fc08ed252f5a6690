using System.Windows.Forms;

namespace CS.Rescue.Map
{
    public class FieldLibForm : Form
    {
    }
}
