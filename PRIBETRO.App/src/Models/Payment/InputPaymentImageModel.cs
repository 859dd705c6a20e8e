/*
 * Groups images to be saved against a person group and login.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class InputPaymentImageModel
    {
        public long PersonGroupId { get; set; }
        public string Login { get; set; }
        public List<ImageModel> Images { get; set; }
    }
}
