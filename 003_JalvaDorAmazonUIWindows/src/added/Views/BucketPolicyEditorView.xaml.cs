// Missing from the first commit: the code-behind of the bucket policy editor that BucketPolicyEditor opens.
// It shows the selected buckets' policy and, when confirmed, puts the edited text into their nodes.
using System.Windows;

namespace DirectoryCreation
{
    internal sealed partial class BucketPolicyEditorView : Window
    {
        private ProjectNodeSelection _parameters;

        public BucketPolicyEditorView()
        {
            InitializeComponent();
        }

        public ProjectNodeSelection GetParameters()
        {
            return _parameters;
        }

        public void SetParameters(ProjectNodeSelection parameters)
        {
            _parameters = parameters;
            PolicyTextBox.Text = parameters.Nodes()[0].BucketPolicy;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var node in _parameters.Nodes())
                node.BucketPolicy = PolicyTextBox.Text;

            DialogResult = true;
        }
    }
}
