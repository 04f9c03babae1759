namespace Host
{
    public partial class Scene0
    {
        /// <summary>Friends, their details and the group panel.</summary>
        private void BuildSocial()
        {
        }
    }
}
