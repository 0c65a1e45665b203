namespace ALVITIA.Retail
{
    /// <summary>
    /// One step of a select flow: its name (the key of the choice in the values) and its title.
    /// </summary>
    public sealed class SelectState
    {
        public string Name { get; }
        public string Title { get; }

        public SelectState(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public override string ToString() => Name;
    }
}
