/*
 * An empty class with only a default constructor; it holds no state or behaviour.
 */
using UnityEngine;

public class FileUtils
{
    public FileUtils()
    {
    }
}
