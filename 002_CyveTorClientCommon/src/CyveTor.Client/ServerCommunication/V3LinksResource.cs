using System.Collections.Generic;

namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    using System.Linq;

    public class V3LinksResource : List<V3LinkResource>
    {
        public string Url(string rel) => this.FirstOrDefault(l => l.Rel == rel)?.Href;
    }
}
