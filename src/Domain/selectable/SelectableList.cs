/*
 * List whose helpers read only the selected items, in list order, as ids or as joined captions;
 * with none selected they give an empty list or an empty string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Domain.selectable
{
    public class SelectableList : List<SelectableItem>
    {
        public List<int> SelectedIds()
        {
            return this.Where(i => i.IsSelected).Select(i => i.Id).ToList();
        }

        public string SelectedCaptions(string separator)
        {
            return string.Join(separator, this.Where(i => i.IsSelected).Select(i => i.Caption));
        }
    }
}
