using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Text;
using UnityEngine;
using System.Linq;

public class VELTEREL_Point 
{
    public float x,y;
}

public class VELTEREL_Utilities
{

    /// <summary>
    /// Shuffles the caller's list in place. At least one value must not be excluded, or indexing
    /// the empty filtered list throws.
    /// </summary>
    public static T GetRandomListValueExcluding<T>(List<T> values, T[] exclusions)
    {
        values = ShuffleList(values);

        List<T> filteredValues = values.FindAll((obj) =>
        {
            if (exclusions.Contains(obj))
            {
                return false;
            }

            return true;
        });

        return filteredValues[UnityEngine.Random.Range(0, filteredValues.Count)];
    }
        
    /// <summary>
    /// Reads through the given list and shuffle all values and return the shuffled list
    /// </summary>
    /// <param name="list">The list to be shuffled</param>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        // Walks from the end, swapping each slot n with a random index in 0..n. Lists of 0 or 1
        // items come back unchanged. The same list instance is returned.
        System.Random rnd = new System.Random();
        
        int n = list.Count;
        
        while (n > 1) 
        {
            n--;
            int k = rnd.Next(n + 1);

            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
        
        return list;
    }
    
    /// <summary>
    /// Reads through the given list and return random items from it
    /// </summary>
    /// <param name="minRange">The min range for the random selection (inclusive)</param>
    /// <param name="maxRange">The max range for the random selection (non inclusive)</param>
    /// <param name="valuesPool">The list of values which will be selected from</param>
    public static List<T> GetRandomUniqueValues<T>(int minRange, int maxRange, List<T> valuesPool)
    {
        // maxRange is the number of values returned. It yields null when that exceeds the pool
        // size less minRange. minRange is the lowest pool index that can be picked. valuesPool is
        // reordered.
        if (maxRange <= valuesPool.Count - minRange)
        {
            List<T> returnValue = new List<T>();
            
            int n = valuesPool.Count - 1;
         
            for (int i = 0; i < maxRange; i++) 
            {
                int k = UnityEngine.Random.Range(minRange, n + 1);
              
                T temp = valuesPool[k];
                returnValue.Add(temp);
               
                // Moves the pick into the last unpicked slot, so shrinking n keeps it from being
                // picked again.
                valuesPool[k] = valuesPool[n];
                valuesPool[n] = temp;
               
                n--;
            }
            
            return returnValue;
        }

        return null;
    }
    
    // get parent root Canvas
    public static Canvas GetParentCanvas(GameObject obj)
    {
        // A root object returns null even if it has a Canvas itself. Otherwise the nearest Canvas
        // on the object or its ancestors is returned.
        if (obj.transform.parent != null)
        {
            if(obj.GetComponentInParent<Canvas>() != null)
            {
                return obj.GetComponentInParent<Canvas>();
            }
    
            return GetParentCanvas(obj.transform.parent.gameObject); 
        }

        return null;
    }
    
    /// <summary>
    /// Helper Method for rotating an Obj to face another Target. Use this for 2D or top-down Physical rotations.
    /// </summary>
    /// <param name="obj">The Gameobject that will be rotated towards the target</param>
    /// <param name="target">The Target towards which the Gameobject will rotate</param>
    /// <param name="inTime">The time in which the Gameobject will rotate to face the target</param>
    /// <param name="completeCallback">Callback for post completion of the rotation to face the target</param>
    public static void LookAt2D(GameObject obj, GameObject target, float inTime, System.Action completeCallback)
    {
        Vector2 dir = (Vector2)(target.transform.position - obj.transform.position).normalized;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        
        // Atan2 measures from +x, so subtracting 90 turns the object's +y toward the target. A
        // target straight above gives 90 - 90 = 0.
        angle-=90;
        
        Vector3 to = new Vector3(0,0,angle);

        LeanTween.rotate(obj, to, inTime).setOnComplete(completeCallback);
    }
    
    /// <summary>
    /// Helper Method for rotating an Obj to face another Target. Use this for 2D or top-down Physical rotations.
    /// </summary>
    /// <param name="obj">The Gameobject that will be rotated towards the target</param>
    /// <param name="target">The Target towards which the Gameobject will rotate</param>
    public static void LookAt2DImmediate(GameObject obj, GameObject target)
    {
        Vector2 dir = (Vector2)(target.transform.position - obj.transform.position).normalized;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        angle-=90;
        
        Vector3 to = new Vector3(0,0,angle);

        // Sets world rotation. The Vector3 overload below sets local rotation instead.
        obj.transform.eulerAngles = to;
    }
    
    /// <summary>
    /// Helper Method for rotating an Obj to face another Target. Use this for 2D or top-down Physical rotations.
    /// </summary>
    /// <param name="obj">The Gameobject that will be rotated towards the target</param>
    /// <param name="target">The Target towards which the Gameobject will rotate</param>
    public static void LookAt2DImmediate(GameObject obj, Vector3 target)
    {
        Vector2 dir = (Vector2)(target - obj.transform.position).normalized;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        angle-=90;
        
        Vector3 to = new Vector3(0,0,angle);

        obj.transform.localEulerAngles = to;
    }
    
    /// <summary>
    /// Helper Method for getting a number of points around a normalized circle with a radius
    /// </summary>
    /// <param name="numberOfPoints">The number of points on the circle</param>
    /// <param name="radius">The radius of the circle</param>
    /// <returns></returns>
    public static List<VELTEREL_Point> GetPointsOnACircle(int numberOfPoints, float radius)
    {
        List<VELTEREL_Point> pointsList = new List<VELTEREL_Point>();
        
        // Points are evenly spaced counter-clockwise from (radius, 0). For example, 4 points at
        // radius 2 give (2,0), (0,2), (-2,0), (0,-2). Zero points returns an empty list.
        float increment = 2 * Mathf.PI / numberOfPoints;
        
        for (int i = 0; i < numberOfPoints; i++)
        {
            VELTEREL_Point pt = new VELTEREL_Point();
            pt.x = radius * Mathf.Cos(increment * i);
            pt.y = radius * Mathf.Sin(increment * i);
            pointsList.Add(pt);
        }

        return pointsList;
    }
    
    /// <summary>
    /// Returns a true or false randomly based on the chance (0 to 100)
    /// </summary>
    /// <param name="chance">The chance (0 to 100) to return true or false</param>
    public static bool GetChance(int chance)
    {
        // Zero returns early because a roll of 0 would otherwise pass the test below.
        if (chance == 0)
        {
            return false;
        }
        
        // Range(0, 1001) yields 0..1000 inclusive. Chance 50 succeeds on 501 of 1001 outcomes, and
        // 100 always succeeds.
        int val = UnityEngine.Random.Range(0, 1001);
        if (val <= (chance * 10))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Scales the position of Screen Coordinates based on Canvas Scaler parameters
    /// </summary>
    /// <param name="pos">Screen Coordinates</param>
    /// <param name="scaler">Canvas Scaler</param>
    public static Vector2 GetScaledScreenPos(Vector2 pos, CanvasScaler scaler)
    {
        float scaleFactorX = 1;

        float scaleFactorY = 1;
        
        // Both axes are scaled only when the width differs from the reference. For example,
        // reference 1080x1920 on a 540x960 screen doubles both.
        if (scaler.referenceResolution.x != Screen.width)
        {
            scaleFactorX = scaler.referenceResolution.x / Screen.width;
            scaleFactorY = scaler.referenceResolution.y / Screen.height;
        }

        Vector2 returnval = new Vector2(pos.x * scaleFactorX, pos.y * scaleFactorY);

        return returnval;
    }
    
    /// <summary>
    /// Get the Screen position in relation to the Game object's world position handling both ScreenSpace-Camera and ScreenSpace-Overlay canvases
    /// </summary>
    /// <param name="target">The game object for which the screen position needs to be calculated</param>
    public static Vector2 GetScreenPosForObject(GameObject target, Canvas parentCanvas = null)
    {
        Vector2 screenPos;

        Canvas cv;

        if (parentCanvas == null)
        {
            cv = GetParentCanvas(target);
        }
        else
        {
            cv = parentCanvas;
        }

        if (cv != null)
        {
            // Overlay canvases map without a camera, and other modes use the canvas camera. With
            // no canvas found, Camera.main is used.
            if (cv.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                screenPos = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
            }
            else
            {
                screenPos = RectTransformUtility.WorldToScreenPoint(cv.worldCamera, target.transform.position);
            }
        }
        else
        {
            screenPos = Camera.main.WorldToScreenPoint(target.transform.position);
        }

        return screenPos;
    }

    /// <summary>
    /// Returns a converted Sprite from given Texture
    /// </summary>
    public static Sprite GetSpriteFromTexture2D(Texture2D tex)
    {
        if (tex != null)
        {
            // Covers the whole texture with the pivot at its centre.
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        return null;
    }
    
    /// <summary>
    /// Returns the texture used to render the sprite. Helps to remove the whitespaces
    /// </summary>
    public static Texture2D GetTexture2DFromSprite(Sprite sprite)
    {
        // Crops only when the sprite is narrower than its texture, copying the textureRect pixels
        // into a new texture. Otherwise the sprite's own texture is returned. GetPixels requires a
        // readable texture.
        if (sprite.rect.width != sprite.texture.width) {
            Texture2D newTex = new Texture2D((int)sprite.rect.width,(int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, 
                (int)sprite.textureRect.y, 
                (int)sprite.textureRect.width, 
                (int)sprite.textureRect.height );
            newTex.SetPixels(newColors);
            newTex.Apply();
            return newTex;
        }
        return sprite.texture;
    }
    
    /// <summary>
    /// Returns the converted byte of the given string using UTF-8 encoding
    /// </summary>
    /// <param name="str">The string to be converted</param>
    public static byte[] ConvertToBytesUTF8(string str)
    {
        System.Text.UTF8Encoding  encoding=new System.Text.UTF8Encoding();
       
        byte[] bytes = encoding.GetBytes(str);
        
        return bytes;
    }
    
    /// <summary>
    /// Returns the converted string of the given byte array using UTF-8 encoding
    /// </summary>
    /// <param name="bytes">The byte array to be converted</param>
    public static string ConvertToStringUTF8(byte[] bytes)
    {
        System.Text.UTF8Encoding  encoding=new System.Text.UTF8Encoding();
        
        string converted = encoding.GetString(bytes);
      
        return converted;
    }
    
    /// <summary>
    /// Returns the converted base64 string of the given byte array
    /// </summary>
    /// <param name="bytes">The byte array to be converted</param>
    public static string ConvertToStringBase64(byte[] bytes)
    {
        string converted = System.Convert.ToBase64String(bytes);
        
        return converted;
    }
    
    /// <summary>
    /// Returns the converted byte array of the given base64 string 
    /// </summary>
    /// <param name="str">The string to be converted</param>
    public static byte[] ConvertToBytesBase64(string str)
    {
        return System.Convert.FromBase64String(str);
    }
    
    /// <summary>
    /// t outside 0..1 extrapolates. For example, t = 2 gives 2B - A.
    /// </summary>
    public static Vector3 LerpWithoutClamp(Vector3 A, Vector3 B, float t)
    {
        return A + (B - A) * t;
    }
    
    public static T GetComponentForTypeInParent<T>(GameObject obj)
    {
        // Returns default when obj has no parent, even if obj itself carries the component.
        if (obj.transform.parent == null)
        {
            return default(T);
        }

        if (obj.GetComponentInParent<T>() != null)
        {
            return obj.GetComponentInParent<T>();
        }

        return GetComponentForTypeInParent<T>(obj.transform.parent.gameObject);
    }

    public static string GetSecondsInTimeFormat(double seconds)
    {
        // Hours and days are dropped. For example, 3725.5 s formats as "02:05:500".
        TimeSpan t = TimeSpan.FromSeconds(seconds);

        string answer = string.Format("{0:D2}:{1:D2}:{2:D3}",
            t.Minutes,
            t.Seconds,
            t.Milliseconds);
        
        return answer;
    }

    public static void SetParentForUIElement(GameObject parent, GameObject uielement)
    {
        // After parenting, local position and scale are reset so the element sits at the parent's
        // origin at unit scale. Rotation is kept.
        uielement.transform.SetParent(parent.transform);
        
        uielement.transform.localPosition = Vector3.zero;
        
        uielement.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// t is elapsed time, b the start value, c the total change, d the duration. t = d/2 gives b +
    /// c/2, and t = d gives b + c.
    /// </summary>
    public static float GetEaseInOutQuad(float t, float b, float c, float d)
    {
        t /= d/2;
 
        if (t < 1)
        {
            return c/2*t*t + b;
        }
        
        t--;
        
        return -c/2 * (t*(t-2) - 1) + b;
    }

    // real quadratic roots
    public static void SolveQuadratic(double a, double b, double c)
    {
 
        // Only logs the roots and returns nothing. a must be non-zero.
        var whatsLeftOfQuadratic = b * b - 4 * a * c;
 
        if (whatsLeftOfQuadratic > 0)
        {
            var rootAnswer1 = (-b + Math.Sqrt(whatsLeftOfQuadratic)) / (2 * a);
            var rootAnswer2 = (-b - Math.Sqrt(whatsLeftOfQuadratic)) / (2 * a);
            Debug.Log ("Two Real Solutions: " + rootAnswer1 + "," + rootAnswer2);
        }
        else if (whatsLeftOfQuadratic < 0)
        {
            // For a negative discriminant, only the imaginary part is logged.
            whatsLeftOfQuadratic *= -1;
            var realPart = -b / (2 * a);
            var imPart = Math.Sqrt(whatsLeftOfQuadratic) / (2 * a);
            Debug.Log ("Two Imaginary Solutions" + imPart);
        } 
        else
        {
            var rootAnswer = (-b + Math.Sqrt(whatsLeftOfQuadratic)) / (2 * a);
            Debug.Log ("One Real Solution: " + rootAnswer);
        }
    }
    
    public static string colorToHex(Color32 color) 
    {
        // Alpha is left out. For example, (255, 128, 0, any) gives "FF8000".
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    public static Color hexToColor(string hex) 
    {
        // Accepts six or eight hex digits with an optional 0x or # prefix. Fewer than six
        // characters make Substring throw.
        hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if(hex.Length == 8){
            a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r,g,b,a);
    }

    public static float GetLinearlyInterpolatedYForX(float x, float x1, float y1, float x2, float y2)
    {
        // Line through (x1, y1) and (x2, y2), unclamped. x1 must differ from x2. For example, x =
        // 12.5 between (25, 1.2) and (-25, -1.2) gives 0.6.
        float result = y1 + (x - x1) * ((y2 - y1) / (x2 - x1));
        
        return result;
    }

    public static float GetCompoundedValueFor(float value, float count, float step)
    {
        var returnVal = value;
        // Grows by step once per pass. For example, 100 with count 2 and step 0.1 gives 121. A
        // fractional count rounds up, so 2.5 runs three passes.
        for (int i = 0; i < count; i++)
        {
             returnVal = returnVal + returnVal * step;
        }
        
        Debug.Log("Compounded value: " + returnVal);
        
        return returnVal;
    }
}
