/*
 * Fills a caller-supplied list in place from a JSON array in a TextAsset, using JsonFx; an
 * exception is logged by its message and the list keeps what it already held.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class ItemListSerializer<T> where T : class, new()
{
    public List<T> item;
    TextAsset textAsset;
    public ItemListSerializer(List<T> item, TextAsset textAsset)
    {
        this.item = item;
        this.textAsset = textAsset;
    }
    public void Load()
    {
        try
        {
            T[] loadedItems = JsonReader.Deserialize<T[]>(textAsset.text);

            foreach (T item in loadedItems)
            {
                this.item.Add(item);
            }

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
