/*
 * Declares three handler delegates, each taking a single string tag.
 */
namespace DorreTor.oauth.oauthXaml
{
    public delegate void BindChange(string tag);
    public delegate void BtnClick(string tag);
    public delegate void SelChange(string tag);
}
