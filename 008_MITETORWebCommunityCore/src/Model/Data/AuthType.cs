namespace MITETOR.WebCommunity.Core.Model.Data
{
    /// <summary>
    /// How a community signs users in. The web plug-in names the kinds Login, Authorization and
    /// Authorization2; the export screens call the same kinds Password, Token and Any.
    /// </summary>
    public enum AuthType
    {
        Login = 0,
        Password = Login,

        Authorization = 1,
        Token = Authorization,

        Authorization2 = 2,
        Any = Authorization2
    }
}
