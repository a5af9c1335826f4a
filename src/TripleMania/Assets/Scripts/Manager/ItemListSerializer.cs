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
            string _data = textAsset.text;
            T[] loadedItems = JsonReader.Deserialize<T[]>(_data);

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
