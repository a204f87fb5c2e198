/*
 * Pairs a product with its Pricepoints. Both are set once in the constructor and are read-only
 * afterwards.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class Offer
    {
        public Product Product { get; private set; }
        public Pricepoints Pricepoints { get; private set; }
        public Offer(Product product, Pricepoints pricepoints)
        {
            this.Product     = product;
            this.Pricepoints = pricepoints;
        }
    }
}
