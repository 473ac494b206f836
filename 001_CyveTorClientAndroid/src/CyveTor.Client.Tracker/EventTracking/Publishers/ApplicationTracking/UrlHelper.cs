using System;



namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking

{

    public class UrlHelper{



        public static Uri ExtractUrl(string url){

            if(url == null){

                return null;

            }



            Uri uri;

            try{

                // Keeps text before the first space, then before '|': "a.com/x|y z" becomes
                // "a.com/x".
                url = url.Split(' ')[0].Split('|')[0];

                // Absolute URIs with an empty host fall through.
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host)){

                    return uri;

                }

                if(url.Contains(".com") || url.Contains(".net") || url.Contains(".org")){

                    if(Uri.TryCreate("http://" + url, UriKind.Absolute, out uri)){

                        return uri;

                    }

                }

            }

            catch{

                return null;

            }

            

            return null;

        }



    }



}
