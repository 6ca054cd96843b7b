// Sign-in stand-in: Windows sign-in can't be had here, and Mono leaves the user's name empty.
// nginx checks the user against stubs/htpasswd (HTTP basic) and hands the name on as REMOTE_USER;
// this module, loaded from the site's bin at start, makes it the request's user.
using System;
using System.Security.Principal;
using System.Web;

[assembly: PreApplicationStartMethod(typeof(SignIn.RemoteUserModule), "Register")]

namespace SignIn
{
    public class RemoteUserModule : IHttpModule
    {
        public static void Register()
        {
            HttpApplication.RegisterModule(typeof(RemoteUserModule));
        }

        public void Init(HttpApplication application)
        {
            application.PostAuthenticateRequest += (sender, e) =>
            {
                String name = application.Request.ServerVariables["REMOTE_USER"];
                if (!String.IsNullOrEmpty(name))
                    application.Context.User = new GenericPrincipal(new GenericIdentity(name, "Basic"), new String[0]);
            };
        }

        public void Dispose()
        {
        }
    }
}
