/*
 * Data asset holding an icon, a title and sections, each with a heading, text, link text and url;
 * loadedLayout has no logic here.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
