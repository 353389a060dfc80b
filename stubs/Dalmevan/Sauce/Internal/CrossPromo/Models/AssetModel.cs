// Stand-in for the SDK's cross-promotion asset, AssetModel: what a successful cross-promo request
// would hand to the game. No campaign exists, so none is ever made.
namespace Dalmevan.Sauce.Internal.CrossPromo.Models
{
    public class AssetModel
    {
    }
}
