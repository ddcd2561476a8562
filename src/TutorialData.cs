/*
 * Serializable record of one tutorial hint: the step it belongs to, its kind, its X/Y position,
 * whether it shows an arrow, and its text alignment.
 */
using UnityEngine;

[System.Serializable]
public class TutorialData
{
   public string              Id;      //какому шагу соответствует подсказка
   public string              Type;    //тип подсказки (пока есть только FION, если подсказок несколько, тогда будет несколько типов)
   public float               X;
   public float               Y;       //в какой точке находится подсказка
   public bool                IsArrow; //стрелка
   
   public string              Align;  //текстовое выравнивание при блоке с текстом
   
}
