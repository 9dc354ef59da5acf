namespace AppFrameWork
{
    /// <summary>
    /// One column of a results table: its name, the header shown, whether it is shown and
    /// editable, the kind of value it holds and its width in pixels.
    /// </summary>
    public class ResultsColumnMetaData
    {
        public string Name { get; set; }
        public string Header { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEditable { get; set; }
        public ResultsTableField FieldType { get; set; }
        public int Width { get; set; }

        public ResultsColumnMetaData(string name, string header, bool isVisible, bool isEditable, ResultsTableField fieldType, int width)
        {
            Name = name;
            Header = header;
            IsVisible = isVisible;
            IsEditable = isEditable;
            FieldType = fieldType;
            Width = width;
        }
    }
}
