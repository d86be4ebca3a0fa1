/*
 * Keeps the rows of a tare table in an observable list for binding. Once a manual-tare backup is
 * attached through Init(ManualTareBackup), the list is copied into that backup and saved through
 * SettingsClass after rows are added, removed or cleared, and after a watched row's CurrentLevel
 * or Value changes. New rows are built from OutFreq, LevelAdc, FilledFuel and StepLiters, which
 * callers set before AddPoint. Rows are subscribed for edits only while a backup is attached;
 * without one nothing is saved.
 */
using BelleVan.Classes;
using JalroLio;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelleVan.ViewModels;

internal class TareTableViewModel
{
    public ObservableCollection<TarePoint> listTareCellItem { get; set; }
    private ManualTareBackup _manualTareBackup;
    private TypeValueTableTare _typeValueTableTare;
    internal int OutFreq;
    internal float StepLiters;
    internal float FilledFuel;
    internal int LevelAdc;

    internal int LastLevelAdc
    {
        get
        {
            // A result of -1 means the table has no rows yet.
            if ((listTareCellItem != null) && (listTareCellItem.Count > 0))
            {
                return listTareCellItem.Last().parrets;
            }
            return -1;
        }
    }

    /// <summary>
    /// Minimum row count SubRow keeps; while it is -1, SubRow removes nothing and returns false.
    /// </summary>
    internal int CountTareTableReady = -1;

    internal TareTableViewModel()
    {
        listTareCellItem = new ObservableCollection<TarePoint>();
    }

    internal void Init(TarePoint[] array, bool IsSave)
    {
        // Clearing first makes Init replace the rows rather than append; a null array leaves an
        // empty table.
        listTareCellItem.Clear();
        if (array != null)
        {
            for (int i = 0; i < array.Length; i++)
            {
                TarePoint point = array[i];
                listTareCellItem.Add(point);
                // подписываем изменения
                if (_manualTareBackup != null)
                {
                    // подписываем изменения
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(point);
                    properties["CurrentLevel"]?.AddValueChanged(point, UpdateItemCell);
                    properties["Value"]?.AddValueChanged(point, UpdateItemCell);
                }
            }
        }
        // With IsSave the freshly loaded rows overwrite the stored backup at once.
        if (IsSave)
        {
            BackupTare();
        }
    }

    internal void Init(ManualTareBackup manualTareBackup)
    {
        _manualTareBackup = manualTareBackup;
        // The backup is stored before loading so each loaded row gets subscribed; false avoids
        // saving back what was just read.
        Init(manualTareBackup.array, false);
    }


    internal bool Init(TypeValueTableTare typeValueTableTare)
    {
        _typeValueTableTare = typeValueTableTare;
        // Rows are retagged only when the first row's type differs, and true reports that change;
        // an empty table keeps the type for future rows but returns false.
        if ((listTareCellItem.Count > 0) && (listTareCellItem[0].typeValueTableTare != typeValueTableTare))
        {
            for (int i = 0; i < listTareCellItem.Count; i++)
            {
                listTareCellItem[i].typeValueTableTare = _typeValueTableTare;
            }
            return true;
        }
        return false;
    }

    internal bool SubRow()
    {
        if (CountTareTableReady > -1)
        {
            // Example: with CountTareTableReady 3 and 5 rows, one row is removed and 4 remain;
            // with 3 rows nothing is removed but true is still returned.
            if (CountTareTableReady < listTareCellItem.Count)
            {
                listTareCellItem.RemoveAt(listTareCellItem.Count - 1);
                BackupTare();
            }
            return true;
        }
        return false;
    }

    internal void DeleteAllRow()
    {
        listTareCellItem.Clear();
        BackupTare();
    }

    internal TarePoint AddPoint()
    {
        // number is the row count before adding, so rows are numbered from 0.
        TarePoint point = new()
        {
            number = (byte)listTareCellItem.Count,
            freq = (ushort)OutFreq,
            parrets = (ushort)LevelAdc,
            litrs = FilledFuel,
            typeValueTableTare = _typeValueTableTare
        };
        if (_manualTareBackup != null)
        {
            // With a positive step, each row after the first takes the previous row's litrs plus
            // the step, e.g. 10 then 12.5 for a step of 2.5; a zero or negative step marks the row
            // IsEmptyLevel.
            if (StepLiters > 0)
            {
                if (listTareCellItem.Count > 0)
                    point.litrs = listTareCellItem.Last().litrs + StepLiters;
            }
            else
                point.IsEmptyLevel = true;
        }
        listTareCellItem.Add(point);

        if (_manualTareBackup != null)
        {
            // подписываем изменения
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(point);
            properties["CurrentLevel"]?.AddValueChanged(point, UpdateItemCell);
            properties["Value"]?.AddValueChanged(point, UpdateItemCell);

            BackupTare();
        }
        return point;
    }

    internal string UpdateLevelAdcFr()
    {
        // Frequency tables show OutFreq; any other type shows LevelAdc.
        if (_typeValueTableTare == TypeValueTableTare.Frequency)
        {
            return OutFreq.ToString();
        }
        return LevelAdc.ToString();
    }

    private void BackupTare()
    {
        if (_manualTareBackup != null)
        {
            // The whole list is copied each time, so the backup mirrors the current rows.
            _manualTareBackup.array = listTareCellItem.ToArray();
            SettingsClass.SaveManualTareBackup(_manualTareBackup);
        }
    }

    private void UpdateItemCell(object sender, EventArgs e)
    {
        BackupTare();
    }
}
