/*
 * Holds a built-in table of the few start-up strings for each language the app supports: alert
 * title, retry prompts, loading message, new-version notices and OK. It hands the table for the
 * current language to Loc before any downloaded translation exists. Initialise must run first so
 * that Loc has a dictionary to look texts up in. Loc.Initialise resolves the language, and the
 * matching inner dictionary then becomes Loc's active lookup table. A later successful Loc.Load
 * replaces that table with the parsed downloaded file, so these entries matter only for text shown
 * before then or when the download is rejected.
 */
using UnityEngine;
using System.Collections.Generic;
using lib.locale;



/// <summary>
/// The outer table's keys are the same eleven codes as Loc's supported-language list, and every
/// inner table carries the same nine IDS_ keys. Loc builds keys as IDS_ plus the upper-cased
/// English text, so Loc.T("Retry") looks up IDS_RETRY and Loc.T("Ok") looks up IDS_OK. Multi-word
/// texts such as the connection message must be requested with an explicit string id. A new
/// language needs an entry both here and in Loc's supported list. If a supported code had no entry
/// here, the indexer in Initialise would throw KeyNotFoundException.
/// </summary>
public static class OfflineLoc
{
	
	//copied from LocalisationTranslation.xml esp crucial for parts of the app that load before we get a chance to load the localisation file


	//  !!!!  we shouldnt be using these anymore as we should always load the localisation file BEFORE we allow the app to startup:   !!!!
	
	//		just keep around in case we need to do a last minute patch 



	static Dictionary<string,Dictionary<string, string>> _offlineTranslations = new Dictionary<string,Dictionary<string, string>>() {
			{"pt-BR", new Dictionary<string, string>() {
					// Added for the Carpe project
					{"IDS_ALERT_INFO", "Informações"},
					{"IDS_RETRY", "Tentar novamente"},
					{"IDS_CONNECTION_RETRY", "Não se pode conectar ao servidor do jogo. Por favor, verifique sua conexão à internet e tente novamente." },
					{"IDS_GAMESTART_CONNECT_SERVER", "Alguns arquivos demoram mais tempo do que o habitual para carregar.\nClique em reiniciar para recarregar o jogo."},
					{"IDS_LOADING_MESSAGE", "Populando a lagoa..."},
					{"IDS_NEW_VERSION_IOS", "Descarregue a última versão da AppStore." },
					{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Descarregue a última versão da Google Play Store."},
					{"IDS_OK", "Ok"},
					{"IDS_NEW_VERSION_TITLE", "Nova versão disponível"},
  
		}},
		
		{"th", new Dictionary<string, string>() {
				// Added for the Carpe project
				{"IDS_ALERT_INFO", "ข้อมูล"},
				{"IDS_RETRY", "ลองใหม่"},
				{"IDS_CONNECTION_RETRY","ไม่สามารถเชื่อมต่อกับเซิร์ฟเวอร์เกม กรุณาตรวจการเชื่อมต่ออินเทอร์เน็ตของท่านแล้วลองใหม่"  },
				{"IDS_GAMESTART_CONNECT_SERVER", "บางไฟล์ใช้เวลาโหลดนานผิดปกติ กรุณาแตะเพื่อลองโหลดเกมอีกครั้ง"},
				{"IDS_LOADING_MESSAGE", "เพิ่มจำนวนปลาในสระ"},
				{"IDS_NEW_VERSION_IOS", "กรุณาดาวน์โหลดรุ่นใหม่ล่าสุดจากแอปสโตร์"},
				{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "กรุณาดาวน์โหลดรุ่นใหม่ล่าสุดจากกูเกิลเพลย์สโตร์"},
				{"IDS_OK", "Ok"},
				{"IDS_NEW_VERSION_TITLE", "มีรุ่นใหม่ให้ใช้"},
				
	}},
	
	{"ko", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "추가 정보"},
			{"IDS_RETRY", "다시 시도"},
			{"IDS_CONNECTION_RETRY", "게임 서버에 연결할 수 없습니다.인터넷 연결을 확인하고 다시 시도하세요."},
			{"IDS_GAMESTART_CONNECT_SERVER", "일부 파일을 로드하는 데 평소보다 시간이 오래 걸립니다.탭하여 게임을 다시 로드하십시오. "},
			{"IDS_LOADING_MESSAGE", "연못을 채우는 중..."},
			{"IDS_NEW_VERSION_IOS", "App Store에서 최신 버전을 다운로드하세요."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Google Play스토어 최신 버전을 다운로드하세요."},
			{"IDS_OK", "확인"},
			{"IDS_NEW_VERSION_TITLE", "새 버전 배포 중"},
			
	}},
	
	{"ja", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "情報"},
			{"IDS_RETRY", "再試行"},
			{"IDS_CONNECTION_RETRY", "ゲームサーバーに接続できません。インターネット接続を確認の上、再試行してください。"},
			{"IDS_GAMESTART_CONNECT_SERVER", "一部のファイルの読み込みに通常より時間がかかります。 再試行をタップしてゲームをリロードしてください。"},
			{"IDS_LOADING_MESSAGE", "池の生物を生成中…"},
			{"IDS_NEW_VERSION_IOS", "App Storeより最新版をダウンロードしてください。"},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Google Playストアより最新版をダウンロードしてください。"},
			{"IDS_OK", "OK"},
			{"IDS_NEW_VERSION_TITLE", "新バージョンを利用可能"},
	
	}},
	
	{"zh-Hant", new Dictionary<string, string>() {
			{"IDS_ALERT_INFO", "通知"},
			{"IDS_RETRY", "重試"},
			{"IDS_CONNECTION_RETRY", "無法連線至遊戲伺服器。請檢查你的網路連線並再試一次。"},
			{"IDS_GAMESTART_CONNECT_SERVER", "部分檔案加載時間過長。請點擊重試加載遊戲。"},
			{"IDS_LOADING_MESSAGE", "移動至池塘中…"},
			{"IDS_NEW_VERSION_IOS", "請於App Store下載最新的版本。"},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "請於Google Play商店下載最新的版本。"},
			{"IDS_OK", "OK"},
			{"IDS_NEW_VERSION_TITLE", "有新版本可用"},
	
	}},
	
	{"zh-Hans", new Dictionary<string, string>() {
			{"IDS_ALERT_INFO", "信息"},
			{"IDS_RETRY", "重试"},
			{"IDS_CONNECTION_RETRY", "无法连接至游戏服务器。请检查你的互联网连接并重试。"},
			{"IDS_GAMESTART_CONNECT_SERVER", "有些文档的加载时间比平时来的长。请点击重试以重新加载游戏。"},
			{"IDS_LOADING_MESSAGE", "正在向池塘增加新成员……"},
			{"IDS_NEW_VERSION_IOS", "请在应用商店下载最新版本。"},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "请在谷歌Play商店下载最新版本。"},
			{"IDS_OK", "确定"},
			{"IDS_NEW_VERSION_TITLE", "有新版本可用"},
	
	
	
	}},
	
	{"es", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "Información"},
			{"IDS_RETRY", "Reintentar"},
			{"IDS_CONNECTION_RETRY", "No se puede conectar al servidor del juego. Comprueba tu conexión a Internet y vuelve a intentarlo."},
			{"IDS_GAMESTART_CONNECT_SERVER", "Algunos archivos necesitan más tiempo de carga que el usual.\nPor favor pulse reintentar para volver a cargar el juego."},
			{"IDS_LOADING_MESSAGE", "Poblando el estanque..."},
			{"IDS_NEW_VERSION_IOS", "Descarga la última versión de la AppStore."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Descarga la última versión de la Google Play Store."},
			{"IDS_OK", "Vale"},
			{"IDS_NEW_VERSION_TITLE", "Nueva versión disponible"},
			
	}},
	
	{"de", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "Informationen"},
			{"IDS_RETRY", "Nochmal"},
			{"IDS_CONNECTION_RETRY", "Verbindung zum Spielserver fehlgeschlagen. Internetverbindung überprüfen und erneut probieren."},
			{"IDS_GAMESTART_CONNECT_SERVER", "Die Ladung einiger Dateien dauert länger als üblich.\nBitte tippen Sie auf Wiederholung, um das Spiel neu zu laden."},
			{"IDS_LOADING_MESSAGE", "Den Teich bevölkern\u00A0…"},
			{"IDS_NEW_VERSION_IOS", "Bitte die letzte Version des AppStores herunterladen."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Bitte die letzte Version des Google-Play-Stores herunterladen."},
			{"IDS_OK", "Ok"},
			{"IDS_NEW_VERSION_TITLE", "Neue Version verfügbar"},
	
	
	
	}},
	
	{"it", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "Informazioni"},
			{"IDS_RETRY", "Riprova"},
			{"IDS_CONNECTION_RETRY", "Impossibile connettersi al server di gioco. Controlla la connessione a Internet e riprova."},
			{"IDS_GAMESTART_CONNECT_SERVER", "Alcuni file impiegano più tempo a caricarsi.\nTocca di nuovo per favore, per provare a ricaricare il gioco."},
			{"IDS_LOADING_MESSAGE", "Popolamento del laghetto..."},
			{"IDS_NEW_VERSION_IOS", "Scarica l'ultima versione da AppStore."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Scarica l'ultima versione da Google Play Store."},
			{"IDS_OK", "Ok"},
			{"IDS_NEW_VERSION_TITLE", "Nuova versione disponibile"},
			
	}},
	
	{"fr", new Dictionary<string, string>() {
			// Added for the Carpe project
			{"IDS_ALERT_INFO", "Informations"},
			{"IDS_RETRY", "Réessayer"},
			{"IDS_CONNECTION_RETRY", "Impossible de se connecter au serveur de jeu. Merci de vérifier ta connexion Internet et de ressayer."},
			{"IDS_GAMESTART_CONNECT_SERVER", "Certains fichiers mettent plus longtemps à être téléchargés.\nTape sur réessayer pour re-télécharger le jeu."},
			{"IDS_LOADING_MESSAGE", "Peuplement de l'étang..."},
			{"IDS_NEW_VERSION_IOS", "Merci de télécharger la version la plus récente depuis AppStore."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Merci de télécharger la version la plus récente depuis Google Play Store."},
			{"IDS_OK", "OK"},
			{"IDS_NEW_VERSION_TITLE", "Nouvelle version disponible"},
			
	}},
	
	
	{"en", new Dictionary<string, string>() {
			{"IDS_ALERT_INFO", "Information"},
			{"IDS_RETRY", "Retry"},
			{"IDS_CONNECTION_RETRY", "Cannot connect to game server. Please check your internet connection and retry."},
			{"IDS_GAMESTART_CONNECT_SERVER", "Some files are taking longer than usual to download.\nPlease tap retry to reload the game."},
			{"IDS_LOADING_MESSAGE", "Populating the pond..."},
			{"IDS_NEW_VERSION_IOS", "Please download the newest version from the AppStore."},
			{"IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY", "Please download the newest version from the Google Play Store."},
			{"IDS_OK", "Ok"},
			{"IDS_NEW_VERSION_TITLE", "New version available"},
	}}
	};

		

	

	
	/// <summary>
	/// Call this before any Loc lookup in a non-English language, because Loc's lookup reads the
	/// dictionary stored here. It also overwrites a dictionary already loaded from the translation
	/// file, so it belongs before Loc.Load.
	/// </summary>
	public static void Initialise()
	{
		// Resolves Loc's language from the device locale only if none is set yet. After this,
		// Loc.Language below is already one of the supported codes.
		Loc.Initialise ();
		
		// Loc.Language never returns a code outside its supported list because unknown locales
		// fall back to en, and every supported code has a table above, so this lookup finds an
		// entry. For example, a locale starting with zh that contains neither Hans nor CN resolves
		// to zh-Hant and stores that table. The inner dictionary is stored by reference, not
		// copied. The backslash-n sequences in these literals are already real newlines after C#
		// escaping, so Loc's later backslash-n replacement finds nothing in them.
		Loc.StoreOfflineTranslations (_offlineTranslations[Loc.Language]);
	}

}
