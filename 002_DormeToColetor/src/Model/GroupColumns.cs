using System.Collections.Generic;
using DormeTo.Coletor.ViewModels;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// The cells of one table row, headed by the row's reference value.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GroupColumns : List<ColumnItem>
    {
        public string ReferenceId { get; set; }
        public string Reference { get; set; }
        // The group header binds the "view point" text as Resources[ViewPoint].
        public BaseViewModel.TextResources Resources { get; } = new BaseViewModel.TextResources();
    }
}
