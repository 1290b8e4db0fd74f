/*
 * Gives read-only access to the control containers, plus a lookup by name.
 */
using System.Linq;
using QuataVik.FlexibleTreeView.Collections;

namespace QuataVik.FlexibleTreeView.Controls.ControlContainer
{
    public class ContainerCollection : ReadOnlyContainer<ControlContainer>
    {
        public ControlContainer this[string containerName]
        {
            get
            {
                ArgumentChecks.RequireNotNullOrEmpty(containerName, nameof(containerName));
                // The name must match exactly and case-sensitively. When several containers share
                // a name, the first one wins, and null is returned when none match.
                return this.FirstOrDefault(c => c.Name == containerName);
            }
        }
    }
}
