namespace SelleVan.Common
{
}
