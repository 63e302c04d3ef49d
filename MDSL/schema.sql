create table 系统设置 (ID integer primary key, 环节名称 text, 名称 text, 抢答模式 text, 是否立即倒计时 boolean not null default 0);
create table 代表队信息 (Id integer primary key, 名称 text, 编号 text, 音频 blob, 犯规音频 blob);
create table 抢答数据 (RespondID integer, userid integer, SpanTime real, State text, RespondTime text);
