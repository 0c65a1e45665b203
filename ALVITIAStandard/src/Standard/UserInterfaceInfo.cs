namespace ALVITIA.Standard
{
    public sealed class UserInterfaceInfo
    {
        public UserInterfaceInfo(UserInterface type)
        {
            Type = type;
        }

        public UserInterface Type { get; }
    }
}
