/*
 * One page of users: the items plus a link whose next field drives further paging.
 */
using System.Collections.Generic;

namespace DorreTor.api
{
    public class ApiUserOrder
    {
        public ApiLink link { get; set; }
        public List<OrderItem> data { get; set; }
    }
}
