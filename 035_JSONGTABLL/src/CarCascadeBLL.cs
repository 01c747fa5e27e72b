/*
 * Loads a car or motorbike attribute tree level by level on background threads and groups
 * attribute values by level. The constructor queues the root node and starts taskQty worker
 * threads; each worker takes one node from the shared queue and fills its Children from the DAL.
 * Selecting a node that has no children yet queues it in turn. WaitAll and GetSelectedLevels block
 * until the queue reports completion. Static members download the data, index and level files from
 * URIs listed in JSON descriptors, cache the level table, and keep a template collection that is
 * filled asynchronously when the type is first used.
 */
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Utilities.UserCustomControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;

namespace JSON.GTA.BLL
{
  public class CarCascadeBLL : IDisposable
  {
    /// <summary>
    /// Worker threads created in the constructor; they run until Dispose sets IsDisposed.
    /// </summary>
    readonly Thread[] _tasks;
    readonly CarCascadeDAL _dal = new CarCascadeDAL();
    readonly ConcurrentWithCountQueue<CarCascadeAttr> _queue = new ConcurrentWithCountQueue<CarCascadeAttr>();

    public CarCascadeAttr TopAttr { get; }

    #region IDisposable Support
    public void Dispose()
    {
      // Workers check IsDisposed on each loop pass, so each one stops after its current query or
      // its next 100 ms sleep.
      if (!IsDisposed)
      {
        IsDisposed = true;
        foreach (var t in this._tasks)
        {
          t.DisableComObjectEagerCleanup();
        }
      }
    }
    #endregion

    bool IsMotorbike;
    public CarCascadeBLL(int taskQty, bool isMotorbike)
    {
      this.IsMotorbike = isMotorbike;
      this.TopAttr = CarCascadeAttr.CreateTopAttr();
      // Only the root node's SelectStatusChanged is subscribed here; queuing it right away makes
      // the first worker load the top level.
      this.TopAttr.SelectStatusChanged += Attr_SelectStatusChanged;
      this._queue.Enqueue(this.TopAttr);
      this._tasks = new Thread[taskQty];
      for (int i = 0; i < this._tasks.Length; i++)
      {
        this._tasks[i] = new Thread(DoWork);
        this._tasks[i].IsBackground = true;
        this._tasks[i].Start();
      }
    }

    public static ReadOnlyCollection<string> AttrNames { get; } = new ReadOnlyCollection<string>(new string[] { "国家 Country", "品牌 Make", "车系 Model", "年份 Year", "车型 Trim", "引擎 Engine" });

    /// <summary>
    /// Builds seven lists: list 0 holds only TopAttr, and each later list holds the selected
    /// children of the nodes in the list before it. Example: if two makes are selected under one
    /// selected country, list 1 holds that country and list 2 holds the two makes. This method
    /// waits for pending loads, so it blocks the caller.
    /// </summary>
    public List<CarCascadeAttr>[] GetSelectedLevels(bool selTrim = false)
    {
      List<CarCascadeAttr>[] levs = new List<CarCascadeAttr>[7];
      for (int i = 0; i < levs.Length; i++)
      {
        levs[i] = new List<CarCascadeAttr>();
        this.WaitAll();//等待所有任务结束，防止边加载边选择结果集不全
        if (i == 0)
        {
          levs[0] = new List<CarCascadeAttr>();
          levs[0].Add(this.TopAttr);
        }
        else
        {
          foreach (var item in levs[i - 1])
          {
            foreach (var item1 in item.Children)
            {
              if (item1.IsSelected)
              {
                levs[i].Add(item1);
              }
            }
          }
        }
      }
      return levs;
    }

    /// <summary>
    /// 返回结果集根据所属的级别自动分组
    /// </summary>
    public static CarCascadeValCollection GetValCollection<TData>(IList<TData> values, out ReadOnlyCollection<TData> otherDatas) where TData : ICarCascadeVal
    {
      // Six tables, one per level index; a level returned by TryGetLevel must be 0 to 5 or the
      // indexing throws.
      List<CarCascadeVal>[] tables = new List<CarCascadeVal>[6];
      for (int i = 0; i < tables.Length; i++)
      {
        tables[i] = new List<CarCascadeVal>();
      }
      List<TData> others = new List<TData>();
      CarCascadeLevel[] levels = GetAttrLevel();

      // Values are grouped by AttrId, and each level is asked about the group key. Example: two
      // values with AttrId 10 and one with AttrId 99; if a level maps 10 to 2, both go to
      // tables[2] as new CarCascadeVal objects, and if no level knows 99, that value is returned
      // in otherDatas.
      var grs = values.GroupBy(val => val.AttrId);
      foreach (var gr in grs)
      {
        // Stays true only when no level claims the group's AttrId.
        bool hasFind = true;
        foreach (var sub in levels)
        {
          if (sub.TryGetLevel(gr.Key, out byte level))
          {
            tables[level].AddRange(gr.Select(i => new CarCascadeVal(i.AttrId, i.AttrValueId)));
            hasFind = false;
            break;
          }
        }
        if (hasFind)
        {
          others.AddRange(gr);
        }
      }
      otherDatas = new ReadOnlyCollection<TData>(others);
      return new CarCascadeValCollection(tables);
    }

    public bool IsDisposed { get; private set; }
    /// <summary>
    /// Worker loop. It polls the queue and sleeps 100 ms when the queue is empty.
    /// </summary>
    void DoWork()
    {
      while (!this.IsDisposed)
      {
        if (this._queue.TryDequeue(out CarCascadeAttr top1))
        {
          if (top1 == this.TopAttr)
          {
            // Processing the root first makes sure the data and index files for the chosen vehicle
            // type are downloaded before the first query.
            CarCascadeBLL.InitData(this.IsMotorbike);
          }
          try
          {
            top1.Children = new ReadOnlyCollection<CarCascadeAttr>(this._dal.Query(top1));
          }
          finally
          {
            // In a finally block, so completion is reported for the dequeued item even when Query
            // throws.
            this._queue.SetCompleted();
          }
        }
        else
        {
          Thread.Sleep(100);
        }
      }
    }
    void Attr_SelectStatusChanged(object sender, OriginEventArgs<CarCascadeAttr> e)
    {
      // Only selected, non-leaf nodes whose Children is still null are queued; nodes that are
      // already loaded are not queried again.
      if (e.Origin.IsSelected && !e.Origin.IsLeaf() && e.Origin.Children == null)
      {
        this._queue.Enqueue(e.Origin);
      }
    }
    public ReadOnlyCollection<ObservableCollection<CarCascadeAttr>> Levels { get; }

    /// <summary>
    /// 阻塞UI线程
    /// </summary>
    public void WaitAll()
    {
      // Polls every 100 ms and so blocks the calling thread, including the UI thread, until the
      // queue reports completion.
      while (!this._queue.IsCompleted)
      {
        Thread.Sleep(100);
      }
    }
    /// <summary>
    /// Makes sure the level files are fetched, then loads the level table once and caches it in a
    /// static field for all later calls.
    /// </summary>
    public static CarCascadeLevel[] GetAttrLevel()
    {
      InitLevel();
      if (_attrLevels == null)
      {
        _attrLevels = new CarCascadeDAL().QueryLevel();
      }
      return _attrLevels;
    }
    static CarCascadeLevel[] _attrLevels;

    static DownloadFile _dataFile;
    static DownloadFile _indexFile;
    static DownloadFile _levelFile;

    static DownloadFile _dataFile1;
    static DownloadFile _indexFile1;
    static DownloadFile _levelFile1;
    /// <summary>
    /// 更新车辆信息数据文件
    /// </summary>
    private static void Init()
    {
      using (WebClient webClient = new WebClient())
      {
        Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(webClient.DownloadString(JSON.GTA.Utilities.WebUtility.GetApiUri() + @"Data/CarCascade.json"));
        string Uri = jobj.Value<string>("DataUri");
        string MD5 = jobj.Value<string>("DataMD5");
        _dataFile = new DownloadFile(Uri, CarCascadeDAL.DataFile, MD5);

        Uri = jobj.Value<string>("IndexUri");
        MD5 = jobj.Value<string>("IndexMD5");
        _indexFile = new DownloadFile(Uri, CarCascadeDAL.IndexFile, MD5);

        Uri = jobj.Value<string>("LevelUri");
        MD5 = jobj.Value<string>("LevelMD5");
        _levelFile = new DownloadFile(Uri, CarCascadeDAL.LevelFile, MD5);

        Newtonsoft.Json.Linq.JObject jobj1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(webClient.DownloadString(JSON.GTA.Utilities.WebUtility.GetApiUri() + @"Data/CarCascade-M.json"));
        string Uri1 = jobj1.Value<string>("DataUri");
        string MD51 = jobj1.Value<string>("DataMD5");
        _dataFile1 = new DownloadFile(Uri1, CarCascadeDAL.DataFile, MD51);

        Uri1 = jobj1.Value<string>("IndexUri");
        MD51 = jobj1.Value<string>("IndexMD5");
        _indexFile1 = new DownloadFile(Uri1, CarCascadeDAL.IndexFile, MD51);

        Uri1 = jobj1.Value<string>("LevelUri");
        MD51 = jobj1.Value<string>("LevelMD5");
        _levelFile1 = new DownloadFile(Uri1, CarCascadeDAL.LevelFile1, MD51);
      }
    }

    public static void InitLevel()
    {
      // The descriptors are downloaded only when a level file object is missing; Init(3) on both
      // level files runs on every call.
      if (_levelFile == null || _levelFile1 == null)
      {
        Init();
      }
      _levelFile.Init(3);
      _levelFile1.Init(3);
    }
    public static void InitData(bool isMotorbike)
    {
      if (_dataFile == null || _indexFile == null || _dataFile1 == null || _levelFile1 == null)
      {
        Init();
      }
      // Only the file pair for the requested vehicle type is initialized.
      if (isMotorbike)
      {
        _dataFile1.Init(3);
        _indexFile1.Init(3);
      }
      else
      {
        _dataFile.Init(3);
        _indexFile.Init(3);
      }
    }

    /// <summary>
    /// 保存模板
    /// </summary>
    public static bool InsertOrUpdateTemp(CarCascadeTemp temp)
    {
      if (temp == null)
      {
        throw new ArgumentNullException(nameof(temp));
      }

      bool isOk = CarCascadeDAL.InsertOrUpdateTemp(temp);
      if (isOk)
      {
        // Replaces the entry with the same ID, or inserts the template; the null-conditional on t1
        // lets null entries in the collection be compared without throwing.
        Templates.InsertOrReplaceForThread(temp, (t1, t2) => t1?.ID == t2.ID);
      }
      return isOk;
    }
    public static ObservableCollection<CarCascadeTemp> Templates { get; } = new ObservableCollection<CarCascadeTemp>();
    static CarCascadeBLL()
    {
      // Templates start empty and are filled on a background call, so readers may see an empty
      // collection at first.
      ThreadProxy.Execute(CarCascadeDAL.QueryTemplates, QueryTemplatesCallback, null);
    }

    private static void QueryTemplatesCallback(ThreadProxyCallbackResult obj)
    {
      // On error the result is ignored and Templates stays as it is.
      if (!obj.HasError)
      {
        IEnumerable<CarCascadeTemp> temps = obj.Result as IEnumerable<CarCascadeTemp>;
        Templates.AddRangeForThread(temps);
      }
    }

    public static void DelTemplate(CarCascadeTemp temp)
    {
      // Requires temp.ID to have a value; the row is deleted first and then removed from the
      // collection by ID.
      CarCascadeDAL.DelTempate(temp.ID.Value);
      Templates.RemoveForThread(t => t.ID == temp.ID);
    }
  }
}
