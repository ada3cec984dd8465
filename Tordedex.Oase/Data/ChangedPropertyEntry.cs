namespace Tordedex.Oase.Data {
    /// <summary>
    /// One property changed during an update: its first old value and its last new value.
    /// </summary>
    public class ChangedPropertyEntry {
        public object Model { get; set; }
        public string PropertyName { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
    }
}
