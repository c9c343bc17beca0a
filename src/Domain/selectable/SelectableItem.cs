/*
 * Plain entry holding an id, a caption and a selection flag; the tests fill SelectableList with
 * these.
 */
namespace Domain.selectable
{
    public class SelectableItem
    {
        public int Id { get; set; }

        public string Caption { get; set; }

        public bool IsSelected { get; set; }
    }
}
